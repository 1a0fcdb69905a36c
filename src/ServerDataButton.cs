/*
 * Restores the save from the server: the Base64 record in global data is decoded, written over the
 * local save file and then loaded.
 */
using UnityEngine;
using System;

public class ServerDataButton : MonoBehaviour {

	void OnClick() {
		if (globalData.serverRecord != string.Empty) {
            //写入存档
            string savePath = Persistent.path;

            byte[] buf = Convert.FromBase64String(globalData.serverRecord);
            // FileMode.Create truncates an existing save, so the old file is fully replaced.
            System.IO.FileStream fs = System.IO.File.Open(savePath, System.IO.FileMode.Create);

            fs.Write(buf, 0, buf.Length);
            fs.Close();
            
            //从存档读取-恢复游戏
			Persistent.Load(false, 0, 0, 0, 0);
			Audio.Play(Audio.audioIns.category);
		}
	}
}
