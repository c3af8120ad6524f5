/// <summary>
/// The character animations, by number (AnimationSetter.currAnim); names match the skeleton's.
/// </summary>
public enum PlayerAnimations {
	/// <summary>
	/// ProjectAssets builds the skeleton's animation list from these names, and the explicit
	/// numbers keep stored values stable if members are reordered.
	/// </summary>
	Idle = 0,
	Run = 1,
	Jump = 2,
	DoubleJump = 3,
	Fall = 4,
	Land = 5,
	Dash = 6,
	Punch = 7,		//attack 0, on the ground
	AirPunch = 8,		//attack 1, the ground attack used in the air
	DownPunch = 9,		//attack 2, the falling attack
	UpPunch = 10,		//attack 3
	ChargePunch = 11,	//attack 4
	Stun = 12,
	StunAir = 13,
	T = 14,			//taunt, the costume's own mask replaces the base
	T2 = 15,		//second taunt
	SuperSpeed = 16,
	DeathFront = 17,	//super punch ghost, hit from the side the player faces
	DeathBack = 18,		//super punch ghost, hit from behind
	Bounce = 19,
	Win = 20,
	Special = 21		//the character's special pose, also shown in the gallery
}
