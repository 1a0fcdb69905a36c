// Stand-in for the game's own server: the BSON documents of the RPC side (flat documents of strings and
// integers, as the game's mbclient writes them from a Hashtable with Newtonsoft's BsonWriter and reads them back).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
    public static class Bson
    {
        public static Dictionary<string, object> Read(byte[] doc)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            BinaryReader r = new BinaryReader(new MemoryStream(doc));
            int size = r.ReadInt32();
            for (byte type = r.ReadByte(); type != 0; type = r.ReadByte())
            {
                string key = CString(r);
                // Only string (0x02) and int32 (0x10) elements are decoded, int32 widened to long;
                // any other BSON element type throws here, where a full BSON reader decodes it.
                switch (type)
                {
                    case 0x02: d[key] = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())).TrimEnd('\0'); break;
                    case 0x10: d[key] = (long)r.ReadInt32(); break;
                    default: throw new InvalidDataException("BSON type " + type + " not handled (key " + key + ")");
                }
            }
            return d;
        }

        // Write("s", 0, "d", "x"): int -> int32, long -> int64, anything else -> string.
        public static byte[] Write(params object[] keysAndValues)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                object v = keysAndValues[i + 1];
                w.Write((byte)(v is int ? 0x10 : v is long ? 0x12 : 0x02));
                w.Write(Encoding.UTF8.GetBytes((string)keysAndValues[i]));
                w.Write((byte)0);
                if (v is int n) w.Write(n);
                else if (v is long l) w.Write(l);
                else
                {
                    byte[] s = Encoding.UTF8.GetBytes(Convert.ToString(v) ?? string.Empty);
                    w.Write(s.Length + 1);
                    w.Write(s);
                    w.Write((byte)0);
                }
            }
            w.Write((byte)0);
            MemoryStream doc = new MemoryStream();
            new BinaryWriter(doc).Write((int)body.Length + 4);
            body.WriteTo(doc);
            return doc.ToArray();
        }

        static string CString(BinaryReader r)
        {
            List<byte> b = new List<byte>();
            for (byte c = r.ReadByte(); c != 0; c = r.ReadByte()) b.Add(c);
            return Encoding.UTF8.GetString(b.ToArray());
        }
    }
}
