/*
 * Subscribes to the server's crystal and dollar update events on Start and copies each pushed
 * value into Money; OnDestroy unsubscribes only while the server still exists.
 */
using UnityEngine;

public class MenuMoney : MonoBehaviour {
	void Start () {
		SocketServerLink.GetServer().OnCrystalsUpdate += OnCrystalsUpdate;
		SocketServerLink.GetServer().OnDollarsUpdate += OnDollarsUpdate;
	}
	
	void OnDestroy() {
		if (SocketServerLink.GetServer() != null) {
			SocketServerLink.GetServer().OnCrystalsUpdate -= OnCrystalsUpdate;
			SocketServerLink.GetServer().OnDollarsUpdate -= OnDollarsUpdate;
		}
	}

	void OnDollarsUpdate (int value) {
		Money.Dollars = value;
	}

	void OnCrystalsUpdate (int value) {
		Money.Cry = value;
	}
}
