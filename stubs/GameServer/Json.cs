// Stand-in for the game's own server: writes the flat JSON replies the game parses
// (ASCII only, non-ASCII as \uXXXX, like Python's json.dumps).
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    public static class Json
    {
        // Obj("s", 0, "d", "x") -> {"s": 0, "d": "x"}
        public static string Obj(params object[] keysAndValues)
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(Str((string)keysAndValues[i])).Append(": ").Append(Value(keysAndValues[i + 1]));
            }
            return sb.Append('}').ToString();
        }

        public static string Array(IEnumerable<string> items)
        {
            StringBuilder sb = new StringBuilder("[");
            bool first = true;
            foreach (string item in items)
            {
                if (!first) sb.Append(", ");
                first = false;
                sb.Append(Str(item));
            }
            return sb.Append(']').ToString();
        }

        public static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        static string Value(object v)
        {
            if (v is string s) return Str(s);
            return ((IFormattable)v).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
        }

        static string Str(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20 || c > 0x7e) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
