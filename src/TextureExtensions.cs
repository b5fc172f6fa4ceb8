/*
 * Tests whether a texture's pixels can be read by calling GetPixel(0,0) and treating any exception
 * as unreadable.
 */
using UnityEngine;

public static class TextureExtensions {
    public static bool CanReadWrite( this Texture2D tex ) {
        bool canReadWrite = true;
        try {
            tex.GetPixel(0,0);
        } catch {
            canReadWrite = false;
        }
        return canReadWrite;
    }
}
