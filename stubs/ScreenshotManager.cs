// Stand-in for the device-gallery plugin that src/BaseTurnController.cs uses to save a screenshot
// into a photo album. The album is a folder under Application.persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static event Action<Texture2D> OnScreenshotTaken;
    public static event Action<string> OnScreenshotSaved;

    public static void SaveScreenshot(string fileName, string albumName)
    {
        int width = Screen.width;
        int height = Screen.height;
        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        if (OnScreenshotTaken != null)
        {
            OnScreenshotTaken(texture);
        }

        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        string path = Path.Combine(folder, fileName + "_" + timestamp + ".png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        Player.Report("gallery", path);
        if (OnScreenshotSaved != null)
        {
            OnScreenshotSaved(path);
        }
    }
}
