/*
 * Checks two components built on outside libraries: a kinematic shadow skeleton, and the Steam
 * test script that creates a lobby.
 */
using Steamworks;
using UnityEngine;
using Xunit;

public class OutsideTests : World {
	[Fact]
	public void KinematicShadowSimulatesAHiddenCopyAndDrivesTheOriginalsBones() {
		Transform rig = new GameObject("Rig").transform;
		Transform skeleton = null, arm = null;
		EngineHost.Build(() => {
			// The skeleton is scaled to 0.01 under a rig. Its arm has a rigidbody, a collider and
			// a joint anchored at x = 100. After a frame the original has no physics components. A
			// hidden copy under the rig holds the physics, without the shadow or bone scripts, and
			// its anchor is scaled to 100 × 0.01 = 1.
			skeleton = Make<SkeletonUtilityKinematicShadow>("Skeleton").transform;
			skeleton.parent = rig;
			skeleton.localScale = Vector3.one * 0.01f;
			skeleton.gameObject.AddComponent<Rigidbody>();
			arm = Make<SkeletonUtilityBone>("Arm").transform;
			arm.parent = skeleton;
			arm.GetComponent<SkeletonUtilityBone>().boneName = "arm";
			arm.gameObject.AddComponent<Rigidbody>().useGravity = false;
			arm.gameObject.AddComponent<BoxCollider>();
			arm.gameObject.AddComponent<Joint>().connectedAnchor = new Vector3(100, 0, 0);
		});
		EngineHost.Frame();
		Assert.Empty(skeleton.GetComponentsInChildren<Rigidbody>());
		Assert.Empty(skeleton.GetComponentsInChildren<Joint>());
		Assert.Empty(skeleton.GetComponentsInChildren<Collider>());
		GameObject copy = Assert.Single(Object.FindObjectsOfType<GameObject>(), o => o.hideFlags == HideFlags.HideInHierarchy);
		Assert.Same(rig, copy.transform.parent);
		Assert.Null(copy.GetComponent<SkeletonUtilityKinematicShadow>());
		Assert.Empty(copy.GetComponentsInChildren<SkeletonUtilityBone>());
		Transform copyArm = copy.transform.GetChild(0);
		Assert.Equal(1f, copyArm.GetComponent<Joint>().connectedAnchor.x, 4);

		// After each fixed step, the copy's arm pose drives the original bone, and the original
		// skeleton's position drives the copy.
		copyArm.localPosition = new Vector3(3, 4, 0);
		copyArm.localRotation = Quaternion.Euler(0, 0, 30);
		EngineHost.Frame(Time.fixedDeltaTime);
		Assert.Equal(new Vector3(3, 4, 0), arm.localPosition);
		Assert.Equal(30f, arm.localEulerAngles.z, 3);
		skeleton.position = new Vector3(5, 0, 0);
		EngineHost.Frame(Time.fixedDeltaTime);
		Assert.Equal(5f, copy.transform.position.x, 3);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TestSteamsSpaceCreatesALobbyWhoseOwnerSetsItsRoom() {
		EngineHost.Build(() => { Make<SteamManager>("SteamManager"); Make<TestSteam>(); });
		CSteamID? entered = null;
		// The callback keeps the lobby id that is entered. After Space, TestSteam's lobby should
		// be owned by the local user and carry the PhotonRoom value asserted.
		Callback<LobbyEnter_t>.Create(e => entered = (CSteamID)e.m_ulSteamIDLobby);
		EngineHost.Frame();
		EngineHost.Tap(KeyCode.Space);
		EngineHost.Frame();
		Assert.Equal(SteamUser.GetSteamID(), SteamMatchmaking.GetLobbyOwner(entered.Value));
		Assert.Equal("1337", SteamMatchmaking.GetLobbyData(entered.Value, "PhotonRoom"));
		Assert.Empty(EngineHost.errors);
	}
}
