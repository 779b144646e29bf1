using UnityEngine;
/// <summary>
/// Parameterless callback with no return value, used when adding items.
/// </summary>
public delegate void AddItem();

public enum BaseBallStatus{
	VotedOut,HittingBall,OnTheScreen,Destroy
}
