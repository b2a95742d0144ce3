/*
 * Breaks text into lines that fit a pixel width for a given sprite font, splitting only on spaces
 * and filling each line greedily before starting the next.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace TriviaGame
{
    public static class TextWrap
    {
        public static StringBuilder WrapText(string original, int maxLength, SpriteFont font) { 
            StringBuilder rtn = new StringBuilder();
            string[] source = original.Split(new char[] { ' ' });
            string nextLine = "";
            for (int i = 0; i < source.Length; i++) { 
                // A word starts a new line once the trimmed line with it reaches maxLength minus 5
                // pixels; emitted lines keep a trailing space.
                if (font.MeasureString((nextLine+source[i]).Trim()).X >= maxLength - 5) { 
                    rtn.AppendLine(nextLine);
                    nextLine = source[i] + " ";
                }
                else { 
                    nextLine = nextLine + source[i] + " ";
                }
            }
            if(!String.IsNullOrEmpty(nextLine))
                rtn.AppendLine(nextLine);
            return rtn;
        }
    }
}
