/*
 * Selects the goto matching the 1-based gameMode; for example mode 2 selects gotos[1], and an
 * out-of-range mode selects gotos[0].
 */
using UnityEngine;

public class SelectByGameMode : MonoBehaviour
{
	public MenuObject[] gotos;

	void Start ()
	{
		if (GameManager.instance.gameMode - 1 >= 0 && GameManager.instance.gameMode - 1 < gotos.Length) {
			gotos [GameManager.instance.gameMode - 1].Select (null);
		} else {
			gotos [0].Select (null);
		}
	}
}
