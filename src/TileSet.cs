/*
 * Bit set of tile indices, 64 tiles per ulong word, sized from Castle.countTiles. SetTo and the
 * set forms of Add and Remove read the other set word by word, so both sets need the same size.
 * Enumeration yields the indices in the set in ascending order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TileSet : IEnumerable<ushort>
{
    private List<ulong> tiles64;

    public TileSet(){
        // One word more than the integer quotient; e.g. 100 tiles give 2 words, covering indices 0
        // to 127.
        var lens = Castle.countTiles / 64 + 1;
        this.tiles64 = new List<ulong>(lens);
        for (int i = 0; i < lens; i++) this.tiles64.Add (0);
    }

    System.Collections.IEnumerator
    System.Collections.IEnumerable.GetEnumerator ()
    {
        yield return 0;
    }

    public void Fill(){
        for (int i = 0; i < this.tiles64.Count; i++)
            this.tiles64[i] = ulong.MaxValue;
    }

    public void Clear(){
        for (int i = 0; i < this.tiles64.Count; i++)
            this.tiles64[i] = 0;
    }

    public void SetTo(TileSet other){
        for (int i = 0; i < this.tiles64.Count; i++)
            this.tiles64[i] = other.tiles64[i];
    }

    public IEnumerator<ushort>
    GetEnumerator ()
    {
        var index = 0;
        while (index < this.tiles64.Count) {
            var t64 = this.tiles64[index];
            if (t64 != 0) {
                for (var i8 = 0; i8 < 8; i8++) {
                    // Scans each nonzero word a byte at a time and skips zero bytes; e.g. bit 5 of
                    // byte 1 in word 2 yields 2*64 + 8 + 5 = 141.
                    var t8 = (uint)(t64 >> (8 * i8)) & 0xff;
                    if (t8 != 0) {
                        for (var i1 = 0; i1 < 8; i1++) {
                            var t1 = (t8 >> i1) & 1;
                            if (t1 == 1) {
                                yield return (ushort)(index * 64 + i8 * 8 + i1);
                            }
                        }
                    }
                }
            }
            index++;
        }
    }

    public void Add(int tileIndex){
        var i64 = tileIndex / 64;
        var i1  = tileIndex % 64;
        // Index 70 sets bit 6 of word 1.
        this.tiles64[i64] |= ((ulong)1) << (i1 & 63);
    }

    public void Remove(int tileIndex){
        var i64 = tileIndex / 64;
        var i1  = tileIndex % 64;
        var t64 = this.tiles64[i64];
        t64 &= ~(((ulong)1) << i1);
        this.tiles64[i64] = t64;
    }

    public void Add(TileSet other){
        for (int i = 0; i < this.tiles64.Count; i++) {
            var t64 = this.tiles64[i];
            var t64o = other.tiles64[i];
            this.tiles64[i] = t64 | t64o;
        }
    }

    public void Remove(TileSet other){
        for (int i = 0; i < this.tiles64.Count; i++) {
            var t64 = this.tiles64[i];
            var t64o = other.tiles64[i];
            this.tiles64[i] = t64 & ~t64o;
        }
    }

    public bool Contains(ushort tileIndex){
        var i64 = tileIndex / 64;
        var i1  = tileIndex % 64;
        var state = this.tiles64[i64] & (((ulong)1) << i1);
        // Shifting the masked bit back down leaves 1 or 0.
        return (state >> i1) != 0 ? true : false;
    }

    public bool IsEmpty(){
        for (int i64 = 0; i64 < this.tiles64.Count; i64++)
            if (this.tiles64[i64] != 0)
                return false;
        return true;
    }

    /// <summary>
    /// Adds up the low and high 32-bit halves of every word, so equal sets always give equal sums.
    /// </summary>
    public ulong GetChecksum(){
        var check = 0UL;
        for (int i = 0; i < this.tiles64.Count; i++) {
            var t64 = this.tiles64[i];
            for (int i32 = 0; i32 < 2; i32++) {
                var t32 = (uint)(t64 >> 32 * i32) & uint.MaxValue;
                check += t32;
            }
        }
        return check;
    }
}
