/*
 * Plain float and int range pairs. Only the int one is Serializable, so Unity saves and shows it
 * when it is used as a field.
 */
using MEC;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

public struct MinMax {
  public float min;
  public float max;

  public MinMax(float min, float max) {
    this.min = min;
    this.max = max;
  }
}

[System.Serializable]
public struct MinMaxInt {
  public int min;
  public int max;

  public MinMaxInt(int min, int max) {
    this.min = min;
    this.max = max;
  }
}
