// Stand-in for Photon PUN classic: PhotonView, the network identity of an object, and Photon.MonoBehaviour. This client is alone, so RPCs run here or nowhere.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	/// <summary>Actor number of the owner; 0 is a scene view, which the master client controls.</summary>
	public int ownerId;
	public object[] instantiationData;

	/// <summary>The only player is this client, so a view is ours when we own it or when we are master.</summary>
	public bool isMine { get { return ownerId == PhotonNetwork.LocalId || PhotonNetwork.isMasterClient; } }

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
	public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }

	public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

	/// <summary>All, AllBuffered and MasterClient run now on every script of this object with an [RPC] method of
	/// that name (this client is master); Others and OthersBuffered have no one to reach.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		if (parameters == null) parameters = new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>()) {
			for (Type type = script.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (method.Name != methodName || !method.IsDefined(typeof(UnityEngine.RPC), true)) continue;
					ParameterInfo[] wanted = method.GetParameters();
					if (wanted.Length != parameters.Length) continue;
					object[] args = new object[wanted.Length];
					for (int i = 0; i < args.Length; i++) args[i] = ConvertArg(parameters[i], wanted[i].ParameterType);
					found = true;
					try {
						if (method.Invoke(script, args) is IEnumerator routine) script.StartCoroutine(routine);
					}
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + ": no [RPC] method " + methodName + " takes " + parameters.Length + " parameters.");
	}

	static object ConvertArg(object value, Type type) {
		if (value == null || type.IsInstanceOfType(value)) return value;
		if (type.IsEnum) return Enum.ToObject(type, value);
		return System.Convert.ChangeType(value, type);
	}
}

namespace Photon {
	/// <summary>A script whose photonView is the PhotonView on its object.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}
