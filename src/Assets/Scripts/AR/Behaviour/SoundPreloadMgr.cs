/*
 * Loads sounds from Resources at a "type/name" path built from the two enum names, such as
 * common/Drink, and caches each result in one lazily made shared instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 声音预加载: 从 Resources 的 "类型/名字" 加载声音, 加载过的留着下次用
/// </summary>
public class SoundPreloadMgr {
    public enum SoundType { common, FoodSafety, Dryearth, travel }
    public enum SoundName { dianyixia, eat_15, unWell_15, Drink, Dryearth, travel1 }

    static SoundPreloadMgr instance;
    Dictionary<string, Object> sounds = new Dictionary<string, Object>();

    public static SoundPreloadMgr GetInstance()
    {
        if (instance == null)
            instance = new SoundPreloadMgr();
        return instance;
    }

    public Object GetSoundPrefabs(SoundType type, SoundName name)
    {
        string path = type + "/" + name;
        Object sound;
        // A cached entry that is null is loaded again rather than returned.
        if (!sounds.TryGetValue(path, out sound) || sound == null)
        {
            sound = Resources.Load(path);
            sounds[path] = sound;
        }
        return sound;
    }
}
