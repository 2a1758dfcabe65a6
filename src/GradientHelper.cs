/*
 * Supplies gradient sprites from Resources paths. A static constructor fills in six selectable
 * gradient paths and one separate system gradient path before any member is used.
 * GetSystemGradient loads its sprite once and keeps it. GetGradient loads the sprite at a given
 * list position on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GradientHelper : MonoBehaviour {

    static List<string> availableGradients;
    static string systemGradient;
    static Sprite systemGradientSprite;

    static GradientHelper()
    {
        availableGradients = new List<string>()
        {
            "Sprites/Gradients/gradient_aqua",
            "Sprites/Gradients/gradient_orange",
            "Sprites/Gradients/gradient_purple",
            "Sprites/Gradients/gradient_green",
            "Sprites/Gradients/gradient_red",            
            "Sprites/Gradients/gradient_dark_blue",
        };

        systemGradient = "Sprites/Gradients/gradient_blue";
    }

    public static string SystemGradient
    {
        get { return systemGradient; }
    }

    public static Sprite GetSystemGradient()
    {
        // A null cached sprite, either on first use or after Unity reports it as destroyed, causes
        // the sprite to be loaded from Resources again.
        if (systemGradientSprite == null)
        {
            systemGradientSprite = Resources.Load<Sprite>(SystemGradient);
        }

        return systemGradientSprite;
    }

    public static Sprite GetGradient(int gradientIndex)
    {
        // The index must be 0 to 5; the List indexer throws ArgumentOutOfRangeException for
        // anything else. The sprite is not cached here.
        return Resources.Load<Sprite>(availableGradients[gradientIndex]);
    }

}
