// Stands in for NGUI's ByteReader: reads UTF-8 text a line at a time, and "key = value" files into a dictionary.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
    byte[] mBuffer;
    int mOffset = 0;

    public ByteReader(byte[] bytes)
    {
        mBuffer = bytes;
        SkipByteOrderMark();
    }

    public ByteReader(TextAsset asset)
    {
        mBuffer = asset != null ? asset.bytes : null;
        SkipByteOrderMark();
    }

    void SkipByteOrderMark()
    {
        if (mBuffer != null && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF)
        {
            mOffset = 3;
        }
    }

    /// <summary>Whether anything is left to read.</summary>
    public bool canRead
    {
        get { return mBuffer != null && mOffset < mBuffer.Length; }
    }

    /// <summary>
    /// The next line without its line break. Blank lines and leading control characters (tabs
    /// included) are skipped; null when only such characters were left.
    /// </summary>
    public string ReadLine()
    {
        if (mBuffer == null)
        {
            return null;
        }

        int max = mBuffer.Length;

        while (mOffset < max && mBuffer[mOffset] < 32)
        {
            ++mOffset;
        }

        int start = mOffset;
        if (start >= max)
        {
            mOffset = max;
            return null;
        }

        int end = start;
        while (end < max && mBuffer[end] != '\n' && mBuffer[end] != '\r')
        {
            ++end;
        }

        string line = Encoding.UTF8.GetString(mBuffer, start, end - start);
        mOffset = end < max ? end + 1 : max;
        return line;
    }

    /// <summary>
    /// Reads every "key = value" line: both sides trimmed, "\n" in a value becomes a line break,
    /// lines starting with "//" and lines without '=' are skipped, a repeated key keeps its last
    /// value.
    /// </summary>
    public Dictionary<string, string> ReadDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        char[] separator = new char[] { '=' };

        while (canRead)
        {
            string line = ReadLine();
            if (line == null)
            {
                break;
            }
            if (line.StartsWith("//"))
            {
                continue;
            }

            string[] split = line.Split(separator, 2, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2)
            {
                string key = split[0].Trim();
                string val = split[1].Trim().Replace("\\n", "\n");
                dict[key] = val;
            }
        }
        return dict;
    }
}
