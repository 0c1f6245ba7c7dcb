// Stand-in for the screenshot plug-in (Capture): the stand-in engine draws nothing, so a screenshot is
// a blank texture the size of the screen, kept under its number.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Capture
{
    static readonly Dictionary<int, Texture2D> shots = new();

    public static void TakeScreenShot(int number)
    {
        shots[number] = new Texture2D(Screen.width, Screen.height);
        Debug.Log("Screenshot " + number);
    }

    public static Sprite GetScreenShot_Sprite(int number)
    {
        var shot = shots[number];
        return Sprite.Create(shot, new Rect(0, 0, shot.width, shot.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>A size by size square around the position, kept inside the screen.</summary>
    public static Sprite GetScreenShot_Sprite(Vector3 position, int size, int number)
    {
        var shot = shots[number];
        float x = Math.Clamp(position.x - size / 2f, 0, shot.width - size), y = Math.Clamp(position.y - size / 2f, 0, shot.height - size);
        return Sprite.Create(shot, new Rect(x, y, size, size), new Vector2(0.5f, 0.5f));
    }
}
