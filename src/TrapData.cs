/*
 * Saved state of one trap; Read must consume fields in the order Write emits them: upgrade as an
 * Int32, then purchased.
 */
using UnityEngine;
using System.IO;

struct TrapData
{
    public int upgrade;
    public bool purchased;
    public void Read(BinaryReader r){
        this.upgrade = r.ReadInt32 ();
        this.purchased = r.ReadBoolean ();
    }
    public void Write(BinaryWriter w){
        w.Write (this.upgrade);
        w.Write (this.purchased);
    }
}
