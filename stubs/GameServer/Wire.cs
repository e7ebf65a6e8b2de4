// Stand-in for the game's server (not the real one): the wire format as the client reads it.
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    /// <summary>Codes of the error replies "MSG|n" / "ERR|n"; the client adds 1000.</summary>
    public static class ErrorCode
    {
        public const int BadChunk = 0;
        public const int TypeNotFound = 1;
        public const int Fail = 10;
        public const int LoginFirst = 11;
        public const int InvalidValue = 12;
        public const int NotFoundId = 13;
        public const int AlreadyUsed = 15;
        public const int PasswordWrong = 18;
        public const int NoPermission = 19;
    }

    /// <summary>
    /// One answer: either a body sent as "tag|chk|body", or an error line "MSG|n".
    /// </summary>
    internal sealed class Reply
    {
        public readonly string Body;
        public readonly string Error;

        private Reply(string body, string error)
        {
            Body = body;
            Error = error;
        }

        public static Reply Ok(params string[] fields)
        {
            return new Reply(Wire.Join(fields), null);
        }

        public static Reply Ok(List<string> fields)
        {
            return new Reply(Wire.Join(fields), null);
        }

        /// <summary>A body that is already laid out (the login body).</summary>
        public static Reply Raw(string body)
        {
            return new Reply(body, null);
        }

        /// <summary>A business failure; the client handles it without reconnecting.</summary>
        public static Reply Msg(int code)
        {
            return new Reply(null, "MSG|" + code);
        }

        public string Format(string tag, ushort key)
        {
            // The '|' after the checksum stays even for an empty body ("logout|0|").
            return Error ?? tag + "|" + Wire.Chunk8(key, Body) + "|" + Body;
        }
    }

    internal static class Wire
    {
        /// <summary>
        /// The client's 16-bit checksum over the UTF-8 bytes, seeded with key XOR 885. The empty
        /// text gives 0.
        /// </summary>
        public static ushort Chunk8(ushort key, string text)
        {
            byte[] c = Encoding.UTF8.GetBytes(text);
            if (c.Length == 0)
                return 0;

            int rec = key ^ Config.ChunkType;
            int rem = rec;
            for (int i = c.Length - 1; i >= 0; i--)
            {
                rem += c[i];
                rec ^= c[i] << (rem % 9);
            }
            return (ushort)(((rec << 1) & 0xFFFF) ^ ((rec >> 1) & 0xFFFF));
        }

        /// <summary>
        /// Splits a body into fields by the client's MSG_paser rule: fields end at '|'; a field
        /// that starts with '`' runs to the next '`' that is not preceded by '\' and is followed by
        /// '|' or the end, and "\`" inside it is a backquote. The empty text is one empty field.
        /// </summary>
        public static List<string> Split(string text)
        {
            var fields = new List<string>();
            text = text.TrimEnd('\0');
            int start = 0;
            while (start <= text.Length)
            {
                int end;
                bool quoted = false;
                if (start + 1 < text.Length && text[start] == '`')
                {
                    quoted = true;
                    start++;
                    int find = start;
                    while (true)
                    {
                        end = text.IndexOf('`', find);
                        if (end == -1)
                            break;
                        if (text[end - 1] == '\\' || (end != text.Length - 1 && text[end + 1] != '|'))
                        {
                            find = end + 1;
                            continue;
                        }
                        end++;
                        break;
                    }
                }
                else
                {
                    end = text.IndexOf('|', start);
                }

                if (end == -1)
                {
                    // An unclosed quote, like the last plain field, takes the rest of the text.
                    fields.Add(text.Substring(start));
                    break;
                }
                if (quoted)
                    fields.Add(text.Substring(start, end - start - 1).Replace("\\`", "`"));
                else
                    fields.Add(text.Substring(start, end - start));
                start = end + 1;
            }
            return fields;
        }

        public static string Join(IList<string> fields)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0)
                    sb.Append('|');
                sb.Append(Field(fields[i], i == fields.Count - 1));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one reply field so MSG_paser reads it back unchanged: a field containing '|' or
        /// starting with '`' is wrapped in backquotes. The client treats any message containing
        /// "ALERT|" as an alert, so a field ending in "ALERT" is wrapped too when a separator
        /// follows, and "ALERT|" inside a value loses its '|' (the one lossy case).
        /// </summary>
        private static string Field(string value, bool last)
        {
            value = (value ?? string.Empty).Replace("ALERT|", "ALERT\u00A6");
            bool quote = value.IndexOf('|') >= 0 || value.StartsWith('`') || (!last && value.EndsWith("ALERT", System.StringComparison.Ordinal));
            return quote ? "`" + value.Replace("`", "\\`") + "`" : value;
        }

        /// <summary>
        /// The login body is split with a plain Split('|') and its first fields are also read by
        /// MSG_paser, so its fields can be neither quoted nor contain '|': '|' becomes '¦', a
        /// leading '`' becomes '\'' and a trailing "ALERT" gets a zero-width space.
        /// </summary>
        public static string LoginField(string value)
        {
            value = (value ?? string.Empty).Replace('|', '\u00A6');
            if (value.StartsWith('`'))
                value = "'" + value.Substring(1);
            if (value.EndsWith("ALERT", System.StringComparison.Ordinal))
                value += "\u200B";
            return value;
        }
    }
}
