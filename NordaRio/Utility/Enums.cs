namespace NordaRio.Utility
{
    /// <summary>
    /// How a model is paired: over a cable with both the receiver and the device plugged in, or
    /// wirelessly through the receiver alone.
    /// </summary>
    public enum DeviceSolution
    {
        WiredMouse,
        WirelessMouse,
        WiredKeyboard,
        WirelessKeyboard
    }

    /// <summary>
    /// What the plug-in screen found: a generic receiver, one already in update mode, a product
    /// receiver, or one that answered in update mode for its own product only.
    /// </summary>
    public enum GenericDongleStatus
    {
        NULL,
        Normal,
        HadEnterBL,
        OtherDevice,
        CheckedNull,
        Retry
    }

    public enum DeviceClassify
    {
        ALL,
        MICE,
        KEYBOARDS
    }

    /// <summary>
    /// Steps of the firmware update in the order UpdateFWView goes through them.
    /// </summary>
    public enum eState
    {
        STATE_ENTER_BL,
        STATE_PROCESSING_DATA,
        STATE_PROCESSING_DATA_PASS,
        STATE_PROCESSINGDATA_FAIL,
        STATE_ERASING_FLASH_PASS,
        STATE_ERASING_FLASH_FAIL,
        STATE_DOWNLOADING_DATA,
        STATE_DOWNLOADING_DATA_PASS,
        STATE_DOWNLOADING_DATA_FAIL,
        STATE_VERIFYING_FIRMWARE,
        STATE_VERIFYING_FIRMWARE_PASS,
        STATE_VERIFYING_FIRMWARE_FAIL,
        STATE_EXIT_BL,
        STATE_WAITING_BOOTLOADER,
        STATE_WAITING_DEVICE
    }
}
