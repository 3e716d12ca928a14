/*
 * Defines the result codes and the DMA channel, priority, command and status enums used with the
 * IPlx contract. DmaOpen, DmaClose, DmaControl and DmaStatus return RETURN_CODE, and DmaControl
 * takes an eDMA_COMMAND to start, pause, resume, abort or query a channel.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Soap;
    using System.Xml.Serialization;

    public enum RETURN_CODE
    {
        /// <summary>
        /// Only this member has an explicit value, and each later one counts up by one: ApiFailed
        /// is 0x201, ApiAccessDenied is 0x202 and ApiDmaDone is 0x207.
        /// </summary>
        ApiSuccess = 0x200,
        ApiFailed,
        ApiAccessDenied,
        ApiDmaChannelUnavailable,
        ApiDmaChannelInvalid,
        ApiDmaChannelTypeError,
        ApiDmaInProgress,
        ApiDmaDone,
        ApiDmaPaused,
        ApiDmaNotPaused,
        ApiDmaCommandInvalid,
        ApiDmaManReady,
        ApiDmaManNotReady,
        ApiDmaInvalidChannelPriority,
        ApiDmaManCorrupted,
        ApiDmaInvalidElementIndex,
        ApiDmaNoMoreElements,
        ApiDmaSglInvalid,
        ApiDmaSglQueueFull,
        ApiNullParam,
        ApiInvalidBusIndex,
        ApiUnsupportedFunction,
        ApiInvalidPciSpace,
        ApiInvalidIopSpace,
        ApiInvalidSize,
        ApiInvalidAddress,
        ApiInvalidAccessType,
        ApiInvalidIndex,
        ApiMuNotReady,
        ApiMuFifoEmpty,
        ApiMuFifoFull,
        ApiInvalidRegister,
        ApiDoorbellClearFailed,
        ApiInvalidUserPin,
        ApiInvalidUserState,
        ApiEepromNotPresent,
        ApiEepromTypeNotSupported,
        ApiEepromBlank,
        ApiConfigAccessFailed,
        ApiInvalidDeviceInfo,
        ApiNoActiveDriver,
        ApiInsufficientResources,
        ApiObjectAlreadyAllocated,
        ApiAlreadyInitialized,
        ApiNotInitialized,
        ApiBadConfigRegEndianMode,
        ApiInvalidPowerState,
        ApiPowerDown,
        ApiFlybyNotSupported,
        ApiNotSupportThisChannel,
        ApiNoAction,
        ApiHSNotSupported,
        ApiVPDNotSupported,
        ApiVpdNotEnabled,
        ApiNoMoreCap,
        ApiInvalidOffset,
        ApiBadPinDirection,
        ApiPciTimeout,
        ApiDmaChannelClosed,
        ApiDmaChannelError,
        ApiInvalidHandle,
        ApiBufferNotReady,
        ApiInvalidData,
        ApiDoNothing,
        ApiDmaSglBuildFailed,
        ApiPMNotSupported,
        ApiInvalidDriverVersion,
        ApiWaitTimeout,
        ApiWaitCanceled,
        /// <summary>
        /// With 70 members starting at 0x200, this last one is 0x245 (581). Adding a code anywhere
        /// above it shifts its value and every value after the insertion point.
        /// </summary>
        ApiLastError //last one
    }

    /// <summary>
    /// IOP channels take values 0 to 2 and primary PCI channels take 3 to 6, matching declaration
    /// order.
    /// </summary>
    public enum eDMA_CHANNEL
    {
        IopChannel0 = 0,
        IopChannel1 = 1,
        IopChannel2 = 2,
        PrimaryPciChannel0 = 3,
        PrimaryPciChannel1 = 4,
        PrimaryPciChannel2 = 5,
        PrimaryPciChannel3 = 6
    }

    /// <summary>
    /// Implicit values run from 0 to 4, so Rotational is 4.
    /// </summary>
    public enum eDMA_CHANNEL_PRIORITY
    {
        Channel0Highest,
        Channel1Highest,
        Channel2Highest,
        Channel3Highest,
        Rotational
    }

    public enum eDMA_COMMAND
    {
        DmaStart,
        DmaPause,
        DmaResume,
        DmaAbort,
        DmaStatus
    }

    /// <summary>
    /// These implicit values (DmaInProgress is 3) do not match the similarly named RETURN_CODE
    /// members (ApiDmaInProgress is 0x206), so converting between the two enums by cast pairs the
    /// wrong names.
    /// </summary>
    public enum eDMA_STATUS
    {
        DmaChannelUnavailable,
        DmaChannelInvalid,
        DmaChannelTypeError,
        DmaInProgress,
        DmaDone,
        DmaPaused,
        DmaNotPaused,
        DmaCommandInvalid,
        DmaStatusINVALID
    }
}
