using UnityEngine;

public class scrCheckpoint : MonoBehaviour {

	// public members

	public int iNumber;
	public bool bIsFinish;

	// private members

	private scrGameController gameController;

	// Use this for initialization
	void Start () {

		// Setup of gameController
		gameController = ((scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only colliders tagged "tagHovercraft" are matched. Any other object entering the trigger is
	/// ignored.
	/// </summary>
	void OnTriggerEnter(Collider otherCollider) {
		if (otherCollider.transform.tag.Equals("tagHovercraft")) {
		}
	}
}
