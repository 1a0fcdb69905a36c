/*
 * Holds prototype Character objects in a scene singleton set in Awake, indexed by the integer
 * value of Character.Type.
 */
using System;
using UnityEngine;

public class CharProtos : MonoBehaviour
{
	private static CharProtos charProtos;

	public Character[] protos;

	private void Awake()
	{
		CharProtos.charProtos = this;
	}

	public static Character GetProtoType(Character.Type type)
	{
		return CharProtos.charProtos.protos[(int)type];
	}

    public static Character GetProto(Character.Type type)
    {
        // For these types, writes the requested type into the shared prototype before returning
        // it, changing that array entry for every caller; GetProtoType returns it unchanged.
        if (type == Character.Type.LittleKnight || type == Character.Type.LittleKnightShieldWood || type == Character.Type.LittleKnightShieldSteel || type == Character.Type.LKMiner || type == Character.Type.LKMinerWood || type == Character.Type.LKMinerSteel || type == Character.Type.LKVacWood || type == Character.Type.LKVacSteel)
        {
            CharProtos.charProtos.protos[(int)type].type = type;
        }
        return CharProtos.charProtos.protos[(int)type];
    }
}
