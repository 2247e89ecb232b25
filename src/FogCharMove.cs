/*
 * Moves one character or bird back and forth. Each instance reads its own GameObject name in
 * Update, moves the matching referenced object, and turns it around when it enters a trigger named
 * "left" or "right". FogAR disables these components to stop the wandering and re-enables them on
 * reset.
 */
using UnityEngine;

public class FogCharMove : MonoBehaviour
{
  public GameObject female;
  public GameObject male;
  public GameObject oldman;
  public GameObject male1;
  public GameObject female1;
  public GameObject oldman1;
  public GameObject oldwoman;

  public GameObject bird_01;
  public GameObject bird_02;
  public GameObject bird_03;

  private Vector3 veFemale,veMale,veMale1,veFemale1,veOldman,veOldman1,veOldwoan,veBird1,veBird2,veBird3;
  /// <summary>
  /// Directions are captured once; male, oldman1 and oldwoman use the negated right axis so they
  /// start off the other way.
  /// </summary>
  void Start ()
  {
    veFemale = female.transform.right;
    veMale = - male.transform.right;
    veFemale1 = female1.transform.right;
    veMale1 = male1.transform.right;
    veOldman = oldman.transform.right;
    veOldman1 =- oldman1.transform.right;
    veOldwoan = - oldwoman.transform.right;
    veBird1 = bird_01.transform.right;
    veBird2 = bird_02.transform.right;
    veBird3 = bird_03.transform.right;
  }
    void OnTriggerEnter(Collider other)
    {
      if(other.name == "right"||other.name == "left")
      {
        // A 180° turn flips the local frame, so the same Space.Self direction used in Update now
        // carries the object back.
        gameObject.transform.Rotate(transform.up,180);
      }
    }
  void Update ()
  {
    // Speeds in units per second: 0.5 for female and the old people, 0.8 for both men and female1,
    // 1.5 for the birds. A name matching no case leaves the object still.
    switch(name)
    {
      case "female":
      female.transform.Translate(veFemale * Time.deltaTime * 0.5f,Space.Self);
      break;
      case "male":
      male.transform.Translate(veMale * Time.deltaTime * 0.8f,Space.Self);
      break;
      case "oldman":
      oldman.transform.Translate(veOldman * Time.deltaTime * 0.5f,Space.Self);
      break;
      case "male1":
      male1.transform.Translate(veMale1 * Time.deltaTime * 0.8f,Space.Self);
      break;
      case "female1":
      female1.transform.Translate(veFemale1 * Time.deltaTime * 0.8f,Space.Self);
      break;
      case "oldman1":
      oldman1.transform.Translate(veOldman1 * Time.deltaTime * 0.5f,Space.Self);
      break;
      case "oldwoman":
      oldwoman.transform.Translate(veOldwoan * Time.deltaTime * 0.5f,Space.Self);
      break;
      case "bird_01":
      bird_01.transform.Translate(veBird1 * Time.deltaTime * 1.5f,Space.Self);
      break;
      case "bird_02":
      bird_02.transform.Translate(veBird2 * Time.deltaTime *1.5f,Space.Self);
      break;
      case "bird_03":
      bird_03.transform.Translate(veBird3 * Time.deltaTime * 1.5f,Space.Self);
      break;
    }
  }
}
