namespace Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon
{
    public delegate Command CreateStartCommCmdDelegate();

    public delegate Command CreateTightlyCoupledHandlerOnlyCmdDelegate();

    public delegate Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate(byte cmdCode, byte[] subAddress, byte[] data, int expectedDataLength);

    /// <summary>
    /// Runs the command; true when it failed (the operation is then failed) or the operation was
    /// terminated.
    /// </summary>
    public delegate bool WaitUntilCmdDoneWithSetErrorToOperationDelegate(Command cmd, bool setOpToDone);
}
