//模型跟随识别图 (MoveToTarget), 课程的 SetObjFix 以此名字找到它
public class MoveModelToCamera : MoveToTarget {
}
