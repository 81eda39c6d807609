/*
 * Shared helpers: building colours, finding the main camera's visible world box, indexing a
 * hex-cell matrix, and a coroutine that counts a number up in a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public static class Utilities
{
    public static Color getColorFromRGB(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    public static Color getLighterColor(Color color)
    {
        // Moves each channel 40% of the way toward white; for example, 0.5 becomes 0.7. Alpha is
        // kept.
        return new Color(color.r + (1f - color.r) * 0.4f, color.g + (1f - color.g) * 0.4f, color.b + (1f - color.b) * 0.4f, color.a);
    }

    // "#RRGGBB"
    public static Color hexToColor(string hex)
    {
        int r = System.Convert.ToInt32(hex.Substring(1, 2), 16);
        int g = System.Convert.ToInt32(hex.Substring(3, 2), 16);
        int b = System.Convert.ToInt32(hex.Substring(5, 2), 16);
        return getColorFromRGB(r, g, b);
    }

    public static Bounds OrthographicBounds()
    {
        Camera camera = Camera.main;
        // orthographicSize is half the visible height. With size 5 and aspect 0.5, the box is 5
        // wide and 10 high, with zero depth.
        float height = camera.orthographicSize * 2;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0));
    }

    // a hex of a board of radius N sits at [q + N, r + N]
    public static void SetHexMatrixValue(GameObject[,] matrix, int N, Hex hex, GameObject value)
    {
        // q and r from -N to N map to 0 to 2N, so the matrix needs at least 2N+1 in each
        // dimension. s is not used because it follows from q and r.
        matrix[hex.q + N, hex.r + N] = value;
    }

    public static GameObject GetHexMatrixValue(GameObject[,] matrix, int N, Hex hex)
    {
        return matrix[hex.q + N, hex.r + N];
    }

    public static TileData GetHexMatrixValue(TileData[,] matrix, int N, Hex hex)
    {
        return matrix[hex.q + N, hex.r + N];
    }

    // counts the text up from one number to another over the duration
    public static IEnumerator CoroutineIncreasePoint(Text text, float duration, int from, int to)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            // The count rises linearly. From 0 to 100 over 2 s, it shows 25 at 0.5 s.
            text.text = (from + (int)((to - from) * time / duration)).ToString();
            yield return null;
        }

        // The loop can end before the time reaches the duration, so the exact target is set last.
        // A duration of 0 or less shows it at once.
        text.text = to.ToString();
    }
}
