/*
 * Contract for menu controllers that need teardown before the program controller destroys them.
 */
using UnityEngine;

public interface scrIMenu {

	void OnDestroy();
	
}
