/*
 * Stores the right-hand border position for a map selection element, set in Start to 272 units
 * left of the GUI camera's right screen edge.
 */
using UnityEngine;

public class MapSelectMenuElement : UnityEngine.MonoBehaviour
{
  public UnityEngine.Transform border;
  public float borderX;
  public UnityEngine.GameObject leftPos;
  public UnityEngine.GameObject rigtPos;
  private tk2dCamera guicamera;
  public UnityEngine.GameObject Content;
  public UnityEngine.GameObject HeaderName;
  public UnityEngine.Vector3 posCorrection;
  private System.Globalization.NumberFormatInfo numberFormatInfo;

  private void Start()
  {
    this.guicamera = tk2dCamera.Instance;
    // Overwrites any inspector value, so if xMax is 1024, borderX is 1024 - 272 = 752.
    this.borderX = this.guicamera.ScreenExtents.xMax - 272f;
  }

  private void OnEnable()
  {
  }

  private void Update()
  {
  }
}
