using UnityEngine;
/// <summary>
/// Parameterless callback with no return value, used when adding items.
/// </summary>
public delegate void AddItem();

public enum BaseBallStatus{
	VotedOut,HittingBall,OnTheScreen,Destroy
}

// Type of Baseball.axisType; no members, since nothing reads its value.
public enum AxisType{
}
