/*
 * Warms a TextMesh's font with the plus sign and the digits as a coroutine, one character per
 * frame, at the label's own size and style.
 */
using System.Collections;
using UnityEngine;

public static class FontUtils
{
    private const string ALL_GLYPHS = "+0123456789";

    public static IEnumerator GetPreCacheRoutine(TextMesh label)
    {
        return PrecacheFontGlyphs(label.font, label.fontSize, label.fontStyle, ALL_GLYPHS);
    }

    private static IEnumerator PrecacheFontGlyphs(Font theFont, int fontSize, FontStyle style, string glyphs)
    {
        for (int i = 0; i < glyphs.Length; i++)
        {
            theFont.RequestCharactersInTexture(glyphs[i].ToString(), fontSize, style);
            yield return null;
        }
    }
}
