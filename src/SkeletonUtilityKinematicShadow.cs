/*
 * Builds a physics copy of this skeleton and makes the original follow it. Start clones the
 * object, keeps joints, rigidbodies and colliders on the copy only, and pairs each original bone
 * with the copy bone that has the same boneName and a Rigidbody. FixedUpdate then drives the copy
 * root to the original's pose and writes each simulated copy bone's local position and rotation
 * back onto its paired original bone.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skeleton utility kinematic shadow.
/// Allow for a skeleton with Kinematic bones to simulate in-game physics, and apply those results to animation on the gameObject..
/// </summary>
public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	public Transform parent;
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;

	public bool hideShadow = true;

	void Start () {
		// The copy must be made before the physics components below are destroyed, since it
		// inherits them from this object.
		shadowRoot = (GameObject)Instantiate(gameObject);
		if ( hideShadow ) {
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		}

		if ( parent == null ) {
			shadowRoot.transform.parent = this.transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}
		shadowTable = new Dictionary<Transform, Transform>();
		// Removes this component from the copy so the copy does not build a shadow of its own.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		// The distance from the origin to the transformed unit x point is the world x scale; at a
		// scale of 0.01, each copy joint's connectedAnchor is multiplied by 0.01 to fit the
		// unit-scale copy.
		Vector3 worldPos = transform.TransformPoint(Vector3.right);
		float scale = Vector3.Distance(transform.position, worldPos);
		shadowRoot.transform.localScale = Vector3.one;
		
		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();

		foreach ( Joint j in joints ) {
			j.connectedAnchor *= scale;
		}
		
		//Destroy all joints, rigidbodies, and colliders
		Joint[] jointList = GetComponentsInChildren<Joint>();
		foreach ( Joint j in jointList ) {
			Destroy(j);
		}
		Rigidbody[] rigidList = GetComponentsInChildren<Rigidbody>();
		foreach ( Rigidbody r in rigidList ) {
			Destroy(r);
		}
		Collider[] colliderList = GetComponentsInChildren<Collider>();
		foreach ( Collider c in colliderList ) {
			Destroy(c);
		}
		
		//Remove the SkeletonUtilityBone script from all copies
		SkeletonUtilityBone[] skeletonUtilityBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] kinematicBones = GetComponentsInChildren<SkeletonUtilityBone>();
		
		//Link the bones togethor
		foreach ( SkeletonUtilityBone k in kinematicBones ) {
			// The root is skipped because FixedUpdate moves it through the copy root's Rigidbody
			// instead.
			if ( k.gameObject == gameObject ) {
				continue;
			}
			foreach ( SkeletonUtilityBone s in skeletonUtilityBones ) {
				if ( s.GetComponent<Rigidbody>() == null ) {
					continue;
				}
				if ( s.boneName == k.boneName ) {
					shadowTable.Add(s.transform, k.transform);
					break;
				}
			}	
		}
		
		foreach ( SkeletonUtilityBone s in skeletonUtilityBones ) {
			Destroy(s);
		}
	}

	void FixedUpdate () {
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		foreach ( KeyValuePair<Transform, Transform> p in shadowTable ) {
			p.Value.localPosition = p.Key.localPosition;
			p.Value.localRotation = p.Key.localRotation;
		}
	}
}
