/*
 * Opens the game's Instagram page through a static call using the platform's URL handler.
 */
using UnityEngine;

public class InstagramUtil : MonoBehaviour
{
    const string INSTAGRAM_ADDRESS = "https://www.instagram.com/";
    const string INSTAGRAM_PAGE = "examplegamepage";

    public static void Follow()
    {
        Debug.Log("PostTweet");
        Application.OpenURL(INSTAGRAM_ADDRESS + INSTAGRAM_PAGE);
    }
}
