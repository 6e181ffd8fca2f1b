/*
 * Holds the prefab references for level pieces and creates a pool for each one in Awake, so later
 * code can draw instances from the pools. RecyclePrefabs calls RecycleAll on each of the twelve
 * prefabs, which clears every piece of a level in one call.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
	public Transform player, playerInverted, floor, block, steppedFloor, portal, dirDown, dirLeft, dirUp, dirRight, axisBarrier, magnet;
	private static PrefabManager instance;
	public static PrefabManager Instance
	{
		get 
		{ 
			if(instance == null)
			{
				instance = GameObject.FindObjectOfType<PrefabManager>();
			}
			return instance; 
		}
	}
	
	public static int topSpriteDistance = 14;

	/// <summary>
	/// Pools are created here so they exist before any other script's Start can ask for instances.
	/// </summary>
	void Awake()
	{
		instance = this;
		floor.CreatePool(64);
		steppedFloor.CreatePool(40);
		block.CreatePool(10);
		player.CreatePool(2);
		playerInverted.CreatePool(2);
		portal.CreatePool(2);
		dirDown.CreatePool(4);
		dirLeft.CreatePool(4);
		dirUp.CreatePool(4);
		dirRight.CreatePool(4);
		axisBarrier.CreatePool(4);
		magnet.CreatePool(4);
	}

	public void RecyclePrefabs()
	{
		player.RecycleAll();
		playerInverted.RecycleAll();
		floor.RecycleAll();
		steppedFloor.RecycleAll();
		block.RecycleAll();
		portal.RecycleAll();
		dirDown.RecycleAll();
		dirLeft.RecycleAll();
		dirUp.RecycleAll();
		dirRight.RecycleAll();
		axisBarrier.RecycleAll();
		magnet.RecycleAll();
	}
}
