/*
 * Records one edited item's saved state as a serializable class: its kind, text or media source,
 * font settings, byte RGBA color with opaque alpha by default, position and size.
 */
using System;
using UnityEngine;

/// <summary>
/// 保存数据的Model 用于保存数据
/// </summary>
[Serializable]
public class DataModel
{
    public EditObjType type;
    public string text = string.Empty;
    public byte[] imageByte;
    public string imageUrl = string.Empty;
    public string videoUrl = string.Empty;
    public double fontSize;
    public string fontType = string.Empty;
    public FontStyle fontStyle;
    public TextAnchor textAnchor;
    public byte color_r;
    public byte color_g;
    public byte color_b;
    public byte color_a = 255;
    public double pos_x;
    public double pos_y;
    public double width;
    public double height;
}
