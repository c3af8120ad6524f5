// Stand-in for Photon PUN classic: PhotonNetwork and Room. There is no server: this client is alone, so connecting,
// creating and joining succeed here, with this client as master client and the only player in its room.
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork {
	/// <summary>Actor number of this client, the only player.</summary>
	internal const int LocalId = 1;
	static int lastViewId;
	static bool online;
	static readonly List<string> messages = new List<string>();
	static PhotonHandler handler;

	public static bool offlineMode;
	public static bool connected { get { return offlineMode || online; } }
	public static Room room { get; private set; }
	public static PhotonPlayer player { get; } = new PhotonPlayer();
	public static string playerName = "";
	/// <summary>Alone, this client is master wherever it is master of anything: offline or in a room.</summary>
	public static bool isMasterClient { get { return offlineMode || room != null; } }
	/// <summary>Network time in seconds, here the engine's real time since startup.</summary>
	public static double time { get { return Time.realtimeSinceStartup; } }

	/// <summary>Connects (to no one); like the real client it then joins the lobby.</summary>
	public static bool ConnectUsingSettings(string gameVersion) {
		online = true;
		Send("OnConnectedToPhoton");
		Send("OnJoinedLobby");
		return true;
	}

	/// <summary>A null name gets a made-up one.</summary>
	public static bool CreateRoom(string roomName) {
		room = new Room { name = roomName ?? System.Guid.NewGuid().ToString() };
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
		return true;
	}

	/// <summary>Joining succeeds: the room is there with this client alone in it.</summary>
	public static bool JoinRoom(string roomName) {
		room = new Room { name = roomName };
		Send("OnJoinedRoom");
		return true;
	}

	public static bool JoinRandomRoom() { return JoinRoom(System.Guid.NewGuid().ToString()); }

	public static void Disconnect() {
		if (room != null) Send("OnLeftRoom");
		room = null;
		online = false;
		Send("OnDisconnectedFromPhoton");
	}

	/// <summary>Callbacks arrive from the next frame on, as answers from a server would, as messages to every
	/// active object.</summary>
	static void Send(string message) {
		messages.Add(message);
		if (handler == null) {
			handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
			Object.DontDestroyOnLoad(handler.gameObject);
		}
	}

	internal static void Dispatch() {
		string[] now = messages.ToArray();
		messages.Clear();
		foreach (string message in now)
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Loads the prefab at path in Resources and makes it here; its views get fresh ids, this player as owner
	/// and the data, already in Awake.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null) {
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null) {
			Debug.LogError("PhotonNetwork.Instantiate: no prefab at Resources/" + prefabName);
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		var saved = new List<(int, int, object[])>();
		foreach (PhotonView view in views) {
			saved.Add((view.viewID, view.ownerId, view.instantiationData));
			view.viewID = LocalId * 1000 + ++lastViewId;
			view.ownerId = LocalId;
			view.instantiationData = data;
		}
		GameObject made = (GameObject)Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < views.Length; i++) (views[i].viewID, views[i].ownerId, views[i].instantiationData) = saved[i];
		return made;
	}
}

public class Room {
	public string name { get; internal set; }
	/// <summary>Nobody else ever joins.</summary>
	public int playerCount { get { return 1; } }
	public bool open = true;
}

public class PhotonPlayer {
	public int ID { get { return PhotonNetwork.LocalId; } }
}

/// <summary>Hands the queued callbacks out each frame.</summary>
class PhotonHandler : MonoBehaviour {
	void Update() { PhotonNetwork.Dispatch(); }
}
