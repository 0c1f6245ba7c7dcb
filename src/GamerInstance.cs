using System.IO;
using CotcSdk;
using UnityEngine;

/// <summary>
/// Persists across scenes to carry the signed-in Gamer; IsSignedIn reports whether one is set.
/// </summary>
public class GamerInstance : MonoBehaviour
{
    public Gamer Gamer;
    public Font font;

    public bool IsSignedIn()
    {
        if (Gamer != null)
        {
            return true;
        }

        return false;
    }

    void Start()
    {
        // The duplicate is destroyed and goes no further.
        if (FindObjectsOfType<GamerInstance>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Gamer = null;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            // The file count in that folder is passed as the screenshot number.
            Capture.TakeScreenShot(new DirectoryInfo("/Users/devuser/U3D/Combo/Assets/ScreenShots").GetFiles().Length);
        }
    }
}
