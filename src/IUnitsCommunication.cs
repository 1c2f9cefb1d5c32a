using UnityEngine;

/// <summary>
/// The handshake between fighting units and towers.
/// </summary>
public interface IUnitsCommunication
{
	void Hello(IUnitsCommunication sender);
	void Bye(IUnitsCommunication sender);
	void LetsFight(IUnitsCommunication sender);
	void Fight(IUnitsCommunication sender);
	bool isHuman();
	GameObject GetGameObject();
}
