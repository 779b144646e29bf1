/*
 * Groups the serializable enums for target settings: load type, rotation mode and axes, 2D layout,
 * source of the settings and pose.
 */
using System;
public class TARGETDATA {

    [Serializable]
	public enum TargetLoadType {
		TOUCH,TEXTURE,VIDEO,INSIDEVIDEO,AUDIO,BUTTON,MODEL
	}

    [Serializable]
	public enum TargetRotateMode
	{
		World,
		Self,
	}
    [Serializable]
	public enum TargetRotateAxisMode
	{
		XY,
		XZ,
	}
    [Serializable]
	public enum Target2DMode{
		Vertical,
		Horizonta,
		Front,
	}
    [Serializable]
	public enum TargetMode{
		Local,
		Json,
	}
    [Serializable]
    public enum TargetPose
    {
        Stay,
        Stood,
    }
}
