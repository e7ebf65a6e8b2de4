/*
 * Splits a message string into tokens separated by a delimiter ('|' unless SetParser changes it),
 * reading left to right from a start index. A token that opens with a backtick is quoted: it runs
 * to the next backtick that has no backslash before it and is followed by the delimiter or by the
 * end of the text, so it may contain delimiters, and \` inside it becomes `. GetText returns the
 * unsplit rest after the point where the last token stopped.
 */
using UnityEngine;

public class MSG_paser
{
    private string Text;
    private string Token;

    /// <summary>
    /// Start of the next token, or -1 once the text is used up; seek_new marks where the last token
    /// ended, normally on its delimiter.
    /// </summary>
    private int seek_old;
    private int seek_new;

    private char pipe = '|';

    public MSG_paser(string text, int Seek)
    {
        SetText(text, Seek);
    }

    public void SetText(string text, int Seek)
    {
        // Trailing NUL characters are dropped so they never end up in the last token.
        Text = text.TrimEnd('\0');
        SetSeek(Seek);
    }

    public string NextToken()
    {
        if (seek_old == -1) return string.Empty;

        bool special = false;

        // Example: "`a|b`|c" read from 0 yields "a|b" through this branch, then "c" through the
        // plain branch, and every later call returns an empty string.
        if (seek_old + 1 < Text.Length && Text[seek_old] == '`')
        {
            int find = seek_old + 1;
            special = true;

            seek_old++;

            do
            {
                seek_new = Text.IndexOf('`', find);
                if (seek_new == -1) break;

                // 이전 문자가 \ 라면
                if (Text.Length > seek_new - 1 && Text[seek_new - 1] == '\\')
                {
                    find = seek_new + 1;
                    continue;
                }
                // 마지막 문자가 아니고 뒤에 문자가 구분자가 아니면
                else if (Text.Length - 1 != seek_new && Text.Length > seek_new + 1 && Text[seek_new + 1] != pipe)
                {
                    find = seek_new + 1;
                    continue;
                }

                seek_new++;
                break;

            } while (seek_new != -1);
        }
        else
        {
            seek_new = seek_old;
            for (; seek_new < Text.Length; seek_new++)
            {
                char c = Text[seek_new];
                if (c == pipe)
                {
                    break;
                }
            }
            if (seek_new >= Text.Length)
            {
                seek_new = -1;
            }
        }

        // Without a delimiter, or without a closing backtick, the token is the whole rest of the
        // text and the parser is marked as used up.
        if (seek_new == -1)
        {
            Token = Text.Substring(seek_old);
            seek_old = -1;
        }
        else
        {
            if (special)
            {
                Token = Text.Substring(seek_old, seek_new - seek_old - 1).Replace("\\`", "`");
            }
            else
            {
                Token = Text.Substring(seek_old, seek_new - seek_old);
            }

            seek_old = seek_new < Text.Length ? seek_new + 1 : -1;
        }

        return Token;
    }

    public void Skip(int _skip_count)
    {
        if (_skip_count <= 0)
        {
            return;
        }
        for (int i = 0; i < _skip_count; ++i)
        {
            NextToken();
        }
    }

    public void SetSeek(int index)
    {
        seek_new = seek_old = index;
    }

    public string GetText()
    {
        // Returns everything past the position where the last token stopped, without splitting it
        // further.
        if (Text.Length < seek_new + 1)
            return string.Empty;

        return Text.Substring(seek_new + 1);
    }

    public void SetParser(char _parser)
    {
        pipe = _parser;
    }

}
