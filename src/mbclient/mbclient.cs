/*
 * Wraps a native client library reached through P/Invoke: the constructor creates the native
 * handle and reads options from a Hashtable, the public methods turn .NET strings into
 * zero-terminated UTF-8 byte arrays for the native calls, and release or the finalizer frees the
 * handle. Each call to poll fetches one text message, flattens it into a Hashtable of string
 * values and dispatches on its event key to the virtual handlers. Entities are created, found and
 * removed through mbcliententityfactroy and mbcliententitymanager, and incoming server calls reach
 * entity methods by reflection with a BSON-decoded Hashtable as their only argument.
 */
using System;
using System.Collections;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace mbclient
{
	public class mbclient {
	[DllImport("csharpclientcpp", EntryPoint="CreateClient", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern IntPtr CreateClient();
	
	[DllImport("csharpclientcpp", EntryPoint="ReleaseClient", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void ReleaseClient(IntPtr handle);
	
	[DllImport("csharpclientcpp", EntryPoint="connects", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern int connects(IntPtr handle, byte[] ip, short port);
	
	[DllImport("csharpclientcpp", EntryPoint="cpoll", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern int cpoll(IntPtr handle, byte[] jsonstr, ref int len);
	
	[DllImport("csharpclientcpp", EntryPoint="setOwnerID", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void setOwnerID(IntPtr handle, byte[] ownerid);
	
	[DllImport("csharpclientcpp", EntryPoint="setCompressor", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void setCompressor(IntPtr handle);
	
	[DllImport("csharpclientcpp", EntryPoint="setLoginKeyEncrypter", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void setLoginKeyEncrypter(IntPtr handle, byte[] loginkeypath);
	
	[DllImport("csharpclientcpp", EntryPoint="connect_server", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void connect_server(IntPtr handle, byte[] uuid);
	
	[DllImport("csharpclientcpp", EntryPoint="session_seed_request", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void session_seed_request(IntPtr handle);
	
	[DllImport("csharpclientcpp", EntryPoint="reconnect_server", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void reconnect_server(IntPtr handle, byte[] uuid, byte[] entityid, byte[] authmsg);
	
	[DllImport("csharpclientcpp", EntryPoint="callServerMethod", CharSet = CharSet.Auto,  CallingConvention= CallingConvention.StdCall)]
		static extern void callServerMethod(IntPtr handle, byte[] methodname, byte[] parameter, byte[] entityId);
	
	/// <summary>
	/// bson is 0 and msgpack is 1; the proto config value is unboxed as an int and cast straight to
	/// this enum.
	/// </summary>
	enum prototype
	{
		bson,
		msgpack,
	}

	private IntPtr _handle;
	private prototype proto;
	private bool enforce_encryption;
	private byte[] loginkeypath;
	private byte[] key_content;
	private bool use_keyczar;
	private bool zipped_enable;
	private bool enable_reg_md5_index;
	/// <summary>
	/// Built from the first 12 bytes of a fresh GUID; its raw Value bytes are passed to
	/// connect_server and reconnect_server without a terminating zero.
	/// </summary>
	private Newtonsoft.Json.Bson.BsonObjectId uuid;

	/// <summary>
	/// Every option is optional: a missing key leaves bson, false or null. Flags accept anything
	/// Convert.ToInt32 reads, and any non-zero value means true; loginkeypath gets a trailing zero,
	/// loginkeycontent does not.
	/// </summary>
	public mbclient(Hashtable config)
	{
		_handle = CreateClient();
		uuid = new Newtonsoft.Json.Bson.BsonObjectId(Guid.NewGuid().ToByteArray().Take(12).ToArray());
		proto = (prototype)(config.ContainsKey("proto") ? (int)(config["proto"]) : 0);
		enforce_encryption = (config.ContainsKey("enforce_encryption") ? (0 != System.Convert.ToInt32(config["enforce_encryption"])):false);
		loginkeypath = (config.ContainsKey("loginkeypath") ? Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes((string)(config["loginkeypath"]) + "\0")):null);
		key_content = (config.ContainsKey("loginkeycontent") ? Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes((string)(config["loginkeycontent"]))):null);
		use_keyczar = (config.ContainsKey("use_keyczar") ? (0 != System.Convert.ToInt32(config["use_keyczar"])):false);
		zipped_enable = (config.ContainsKey("zipped_channel") ? (0 != System.Convert.ToInt32(config["zipped_channel"])) : false);
		enable_reg_md5_index = (config.ContainsKey("enable_reg_md5_index") ? (0 != System.Convert.ToInt32(config["enable_reg_md5_index"])) : false);
	}

	/// <summary>
	/// Values of the type field in a connect_reply message. BUSY has no initializer, so it is 0.
	/// </summary>
	private static int CONNECTED = 1;
	private static int RECONNECT_SUCCEEDED = 2;
	private static int RECONNECT_FAILED = 3;
	private static int BUSY;
	private static int FORBIDDEN = 4;
	private static int MAX_CONNECTION = 5;

	/// <summary>
	/// Runs only if release was not called, since release suppresses finalization; this keeps
	/// ReleaseClient from running twice for one object.
	/// </summary>
	~mbclient()
	{
		System.Console.WriteLine("release client___________");
		ReleaseClient(_handle);
	}

	protected virtual void handle_disconnect()
	{
		Console.WriteLine("connection distconnect");
	}

	protected virtual void handle_time_error(long timetemp)
	{
		Console.WriteLine("time error {0}", timetemp);
	}

	/// <summary>
	/// poll stores every value as a string, so type arrives as text such as "2" and Convert.ToInt64
	/// turns it into a number before the comparisons.
	/// </summary>
	protected virtual void connect_reply(Hashtable v)
	{
		long type = Convert.ToInt64(v["type"]);
		if (type == BUSY) {
			Console.WriteLine("server is busy, please try again");
		} else if (type == CONNECTED) {
			Console.WriteLine("connect succeed");
		} else if (type == RECONNECT_SUCCEEDED) {
			//handle reconnect
			string id = (string)(v["entityid"]);
			// On a successful reconnect the existing entity is rebound to this client through
			// sethandle before on_reconnected receives the extramsg text.
			mbclientavartentity entity = (mbclientavartentity)(mbcliententitymanager.getentity(id));
			if (entity == null) {
				Console.WriteLine("Cannot find avatar when reconnect. id={0}", id);
				return;
			}
			entity.sethandle(this);
			entity.on_reconnected((string)(v["extramsg"]));
		} else if (type == RECONNECT_FAILED) {
			Console.WriteLine("reconnect failed");
		} else if (type == FORBIDDEN) {
			Console.WriteLine("connect forbidden");
		} else if (type == MAX_CONNECTION) {
			Console.WriteLine("server is busy, please try again");
		}
	}

	/// <summary>
	/// Second step of the use_keyczar path started by connect_server: sets the login key path, then
	/// connects with the same uuid the direct path uses.
	/// </summary>
	protected virtual void session_key_ok()
	{
		setLoginKeyEncrypter(_handle, loginkeypath);
		connect_server(_handle, uuid.Value);
	}

	protected virtual void create_entity(Hashtable v)
	{
		string id = (string)(v["id"]);
		string entitytype = (string)(v["entitytype"]);
		string info = (string)(v["info"]);
		UnityEngine.Debug.Log("create_entity: "+id);
		// sethandle gives the new entity this client, which it needs for later server calls.
		mbcliententity entity = mbcliententityfactroy.create_entity(entitytype, id);
		entity.sethandle(this);
	}

	protected virtual void destroy_entity(Hashtable v)
	{
		string id = (string)(v["id"]);
		string entitytype = (string)(v["entitytype"]);
		string info = (string)(v["info"]);
		UnityEngine.Debug.Log("send_destroy_entity =  "+id);
		mbcliententitymanager.delentity(id);
	}

	/// <summary>
	/// Messages for an unknown entity id are dropped. GetMethod searches public methods only, so a
	/// handler must be public and take a single Hashtable.
	/// </summary>
	protected virtual void entity_message(Hashtable v)
	{
		mbcliententity entity = mbcliententitymanager.getentity((string)(v["id"]));
		if (entity == null) {
			return;
		}
		Type cls = entity.GetType();
		MethodInfo method = cls.GetMethod((string)(v["methodname"]));

		// The parameters field is base64, whose characters include no comma, colon, quote or
		// brace, so it passes through poll's flattening unchanged.
		char[] base64Str = Encoding.UTF8.GetChars(Encoding.UTF8.GetBytes((string)(v["parameters"])));
		byte[] bytes = System.Convert.FromBase64CharArray(base64Str, 0, base64Str.Length);
		using (var ms = new MemoryStream(bytes)) 
		using (BsonReader bsonReader = new BsonReader(ms)) 
		{ 
			var serializer = new JsonSerializer();
			object[] parameters = new object[]{serializer.Deserialize<Hashtable>(bsonReader)};
			method.Invoke(entity, parameters);
		}
	}

	/// <summary>
	/// Frees the native handle now and turns off the finalizer so it is not freed again later.
	/// </summary>
	public void release()
	{
		System.Console.WriteLine("_____release client_____");
		ReleaseClient(_handle);
		GC.SuppressFinalize(this);
	} 

	/// <summary>
	/// The 64 KiB buffer and its size go to cpoll; a return of 0 means a message was written into
	/// the buffer, and any other value returns an empty Hashtable without dispatching.
	/// </summary>
	public Hashtable poll()
	{
		byte[] _buf = new byte[1024*64];
		int bufsize = 65536;
		Hashtable _content = new Hashtable();
		int ret = cpoll(_handle, _buf, ref bufsize);
		if (ret == 0) {
			string jsonstr = Encoding.UTF8.GetString(_buf);

			string temp_json_str = jsonstr;
			// Flattening drops newlines, tabs and double quotes and then splits on commas, so only
			// flat key-value pairs survive; nested objects or values containing commas or colons
			// are not kept whole.
			temp_json_str = temp_json_str.Replace("\n", string.Empty);
			temp_json_str = temp_json_str.Replace("\t", string.Empty);
			temp_json_str = temp_json_str.Replace("\"", string.Empty);
			string[] kvs = temp_json_str.Split(',');
			foreach( string kv in kvs)
			{
				string acctkv = kv;
				// Trims from the last opening brace and at the first closing brace, so the first
				// and last pairs lose the object's delimiters.
				int start = acctkv.LastIndexOf("{");
				int end = acctkv.IndexOf("}");
				if(start >= 0)
					acctkv = acctkv.Remove(0, start+1);
				if(end >= 0)
					acctkv = acctkv.Remove(end);
				// Splits at the first colon only, so for the text event: entity_message the key is
				// "event" and the value is "entity_message"; a piece with no colon is skipped.
				string[] temps = acctkv.Split(new char[] {':'}, 2);
				if(temps.Length < 2)
					continue;
				_content[temps[0].Trim()] = temps[1].Trim();
			}
			// A message without an event key gives null, which falls to the default case and is
			// returned without dispatch.
			string _event = (string)_content["event"];

			switch (_event) {
			case "disconnect":
				handle_disconnect();
				break;
			case "connect_reply":
				connect_reply(_content);
				break;
			case "create_entity":
				create_entity(_content);
				break;
			case "destroy_entity":
				destroy_entity(_content);
				break;
			case "entity_message":
				entity_message(_content);
				break;
			default:
				break;
			}
		}
		return _content;
	}

	/// <summary>
	/// The IP's UTF-8 bytes are copied into a zeroed 64-byte buffer, so up to 63 bytes leave a
	/// terminating zero; more than 64 bytes makes CopyTo throw.
	/// </summary>
	public int connect(string ip, short port)
	{
		byte[] ip_temp = new byte[64];
		Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(ip)).CopyTo(ip_temp,0);

		return connects(_handle, ip_temp, port);
	}

	public void setOwnerID(string ownerid)
	{
		setOwnerID(_handle, Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(ownerid + "\0")));
	}

	public void setCompressor()
	{
		setCompressor(_handle);
	}

	void setLoginKeyEncrypter(string loginkeypath)
	{
		setLoginKeyEncrypter(_handle, Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(loginkeypath + "\0")));
	}

	/// <summary>
	/// With use_keyczar the connection waits for a session seed and is finished by session_key_ok;
	/// otherwise it connects at once.
	/// </summary>
	public void connect_server()
	{
		if (use_keyczar) {
			session_seed_request();
		} else {
			connect_server(_handle, uuid.Value);
		}
	}

	void session_seed_request()
	{
		session_seed_request(_handle);
	}

	public void reconnect_server(string entityid, string authmsg)
	{
		string base64String1 = Convert.ToBase64String(Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(entityid)));
		string base64String2 = Convert.ToBase64String(Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(authmsg)));
		byte[] entityid_temp = Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(entityid));
		byte[] authmsg_temp = Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(authmsg));
		// Each array is one byte longer than the text, and new arrays are zero-filled, so the last
		// byte is the terminating zero the native call reads.
		byte[] entityid_temp1 = new byte[entityid_temp.Length+1];
		entityid_temp.CopyTo(entityid_temp1,0);
		byte[] authmsg_temp1 = new byte[authmsg_temp.Length+1];
		authmsg_temp.CopyTo(authmsg_temp1,0);
		reconnect_server(_handle, uuid.Value, entityid_temp1, authmsg_temp1);
	}
	
	/// <summary>
	/// A null parameter becomes an empty Hashtable, so an empty BSON document is always sent. The
	/// BSON bytes are base64-encoded, and all three strings are sent as zero-terminated UTF-8.
	/// </summary>
	public void callServerMethod(string methodname, Hashtable parameter, string entityId)
	{
		byte[] methodname_temp = Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(methodname));
		byte[] bsonobj = null;
		if (null == parameter) {
			parameter = new Hashtable();
		}

		using (var ms = new MemoryStream()) 
		using (BsonWriter bsonWriter = new BsonWriter(ms)) 
		{ 
			var serializer = new JsonSerializer();
			
			serializer.Serialize(bsonWriter, parameter);
			bsonobj = ms.ToArray();
		}

		//给支持http/http2/quic之类的文本型协议支持
		string base64String = Convert.ToBase64String(bsonobj);
		
		byte[] methodname_temp1 = new byte[methodname_temp.Length + 1];
		methodname_temp.CopyTo(methodname_temp1, 0);

		byte[] parameter_temp = Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(base64String));
		byte[] parameter_temp1 = new byte[parameter_temp.Length + 1];
		parameter_temp.CopyTo(parameter_temp1, 0);

		byte[] id_temp = Encoding.Convert(Encoding.Unicode, Encoding.UTF8 , Encoding.Unicode.GetBytes(entityId));
		byte[] id_temp1 = new byte[id_temp.Length + 1];
		id_temp.CopyTo(id_temp1, 0);

		callServerMethod(_handle, methodname_temp1, parameter_temp1, id_temp1);
	}

	} //class

} //namespace
