/*
 * Client-side entity classes whose handler methods each take one Hashtable, matching how
 * mbclient.entity_message invokes them by name; ClientAccount only logs its two lifecycle
 * overrides and ignores its replies, while ClientAvatar copies values delivered by get_value_back
 * into a private table that get_value reads.
 */
using System;
using System.Security;
using System.Collections;
using mbclient;

class ClientAccount : mbclientavartentity
{
	public ClientAccount(string uuid = null) : base(uuid){}
	
	public override void on_become_player() {
		Console.WriteLine("on_become_player");
	}
	
	public override void on_lose_server() {
		Console.WriteLine("on_lose_server");
	}

	public void login_ret(Hashtable v) {}
	public void save_record_test_ret(Hashtable v) {}
	public void reconnect_get_gameUid_ret(Hashtable v) {}
}

class ClientAvatar : mbclientavartentity
{
	private Hashtable attr;

	public ClientAvatar(string uuid = null) : base(uuid)
	{
		attr = new Hashtable();
	}

	public override void on_become_player() {
		Console.WriteLine("on_become_player");
	}
	
	public override void on_lose_server() {
		Console.WriteLine("on_lose_server");
	}

	/// <summary>
	/// Merges every entry of dict into attr, so a repeated key keeps the newest value and keys
	/// absent from dict keep their earlier values.
	/// </summary>
	public void get_value_back(Hashtable dict)
    {
		Console.WriteLine("receiver server call {0}", dict.ToString());
		foreach (DictionaryEntry entry in dict) {
			attr[entry.Key] = entry.Value;
		}
    }
	public void get_support_token_ret(Hashtable v) {}
	//ping
	public void ping_aft_login_suc(Hashtable v) {}
	public void save_record_ret(Hashtable v) {}
	public void save_record_test_ret(Hashtable v) {}
	public void get_record_ret(Hashtable v) {}
	public void set_auth_msg(Hashtable v) {}
	public void ifGrantMoney_ret(Hashtable v) {}

	/// <summary>
	/// Returns null both for a missing key and for a key stored with a null value.
	/// </summary>
	private object get_value(string key)
	{
		if (attr.ContainsKey(key)) {
			return attr[key];
		}
		return null;
	}
}
