// Stand-in for Photon PUN classic: PhotonStream and PhotonMessageInfo, what OnPhotonSerializeView is given. Alone, no
// client sends or receives; a host can make a stream to play either side.
using System.Collections.Generic;

public class PhotonStream {
	readonly List<object> data;
	int readIndex;

	public PhotonStream(bool write, object[] incomingData) {
		isWriting = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get; private set; }
	public void SendNext(object obj) { data.Add(obj); }
	public object ReceiveNext() { return data[readIndex++]; }
}

public struct PhotonMessageInfo { }
