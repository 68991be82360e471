namespace ServiceApp
{
    /// <summary>A device answered on this port at this speed.</summary>
    public delegate void FindDeviceDelegate(string portName, int speed);

    /// <summary>A port scan has ended.</summary>
    public delegate void FinishSearchingDelegate();
}
