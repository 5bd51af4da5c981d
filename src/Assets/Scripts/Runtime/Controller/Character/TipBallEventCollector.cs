/*
 * Declares seven empty private parameterless methods on a MonoBehaviour; invoking any of them by
 * name does nothing.
 */
using UnityEngine;
using Cinematic;

public class TipBallEventCollector : MonoBehaviour {

	private void smile() {}
	private void sad()   {}
	private void idle()  {}
	private void angry() {}
	private void blink() {}
	private void lol()   {}
	private void surprise() {}
}
