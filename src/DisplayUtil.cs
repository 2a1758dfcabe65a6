using UnityEngine;

public class DisplayUtil
{
    /// <summary>
    /// Screens with a diagonal of this many inches or more count as tablets.
    /// </summary>
    public const float TABLET_MIN_DIAGONAL_INCHES = 6.5f;

    /// <summary>
    /// Works out the diagonal from the pixel size and dpi; an unknown dpi (0) counts as a phone.
    /// </summary>
    public static bool IsTablet()
    {
        if (Screen.dpi <= 0)
        {
            return false;
        }

        float widthInches = Screen.width / Screen.dpi;
        float heightInches = Screen.height / Screen.dpi;
        float diagonalInches = (float)System.Math.Sqrt(widthInches * widthInches + heightInches * heightInches);

        return diagonalInches >= TABLET_MIN_DIAGONAL_INCHES;
    }
}
