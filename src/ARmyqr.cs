/*
 * Draws a QR code of a URL into the RawImage on the same object. ZXing renders the code as raw
 * pixel bytes, the loop turns them into Unity colours with the rows flipped, and each call builds
 * a new texture.
 */
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// 显示发布地址的二维码
/// </summary>
public class ARmyqr : MonoBehaviour
{
    public void show(string url)
    {
        // The code is rendered at 256×256 with a margin of 1, and UTF-8 encoding lets non-ASCII
        // URLs be encoded.
        BarcodeWriterPixelData writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = 256, Height = 256, Margin = 1, CharacterSet = "UTF-8" }
        };
        ZXing.Rendering.PixelData data = writer.Write(url);
        //PixelData 按 BGRA 从上到下，贴图的第 0 行在下
        Color32[] colors = new Color32[data.Width * data.Height];
        for (int y = 0; y < data.Height; y++)
        {
            for (int x = 0; x < data.Width; x++)
            {
                // i is the byte offset of pixel (x, y), at 4 bytes per pixel; for example, x=2,
                // y=1 at width 256 gives (256+2)*4 = 1032.
                int i = (y * data.Width + x) * 4;
                // Bytes i+2, i+1, i and i+3 hold red, green, blue and alpha; source row y goes to
                // texture row Height-1-y, so the top row 0 becomes row 255.
                colors[(data.Height - 1 - y) * data.Width + x] = new Color32(data.Pixels[i + 2], data.Pixels[i + 1], data.Pixels[i], data.Pixels[i + 3]);
            }
        }
        Texture2D texture = new Texture2D(data.Width, data.Height, TextureFormat.RGBA32, false);
        texture.SetPixels32(colors);
        // Without Apply, the pixel data set above would not be uploaded and the texture would not
        // show it.
        texture.Apply();
        GetComponent<RawImage>().texture = texture;
    }
}
