using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers on transforms, grids and lists.
/// </summary>
public static class Extensions
{
    public static void SetLocalPositionX(this Transform t, float x)
    {
        Vector3 position = t.localPosition;
        position.x = x;
        t.localPosition = position;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 position = t.localPosition;
        position.y = y;
        t.localPosition = position;
    }

    public static void SetScale(this Transform t, float scale)
    {
        t.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// The local position moved by offsetY on y.
    /// </summary>
    public static Vector3 GetLocalPositionCustomY(this Transform t, float offsetY)
    {
        Vector3 position = t.localPosition;
        position.y += offsetY;
        return position;
    }

    /// <summary>
    /// A [rows, columns] copy of the array; cells outside the old bounds keep their default.
    /// </summary>
    public static T[,] ResizeArray<T>(this T[,] original, int rows, int columns)
    {
        T[,] resized = new T[rows, columns];
        for (int i = 0; i < Mathf.Min(rows, original.GetLength(0)); i++)
        {
            for (int j = 0; j < Mathf.Min(columns, original.GetLength(1)); j++)
            {
                resized[i, j] = original[i, j];
            }
        }
        return resized;
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
