using System;
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware.nsAL8xGT;


namespace zaltaRel
{  
    /// <summary>
    /// <para>This interface hides the type of board being used.</para>
    /// 
    /// <para>The native acqiris library defines that all boards derive from a common 
    /// base class: AL.</para>
    /// 
    /// <para>This interface completes the same job.</para>
    /// 
    /// <para>DataCollection* classes are responsible for creating the correct
    /// object for the given board type.</para>
    /// 
    /// <para>ALControls* classes always have access to the base class they 
    /// are for and can always cast to the correct type. Example: NP212
    /// always has access to the AL212 class (who's base class is AL).</para>
    /// </summary>
    public interface IBoard
    {
        /// <summary>Returns the underlying AL212, AL1G, or AL8xGT object.</summary>
        object Board { get; set; }

        /// <summary>
        /// <seealso cref="nsNorriRix.nsHardware.FPGA.BoardType()"/>
        /// </summary>
        string BoardType { get; }

        /// <summary>
        /// <para>Creates the proper DataCollection* type for the underlying board type.</para>
        /// 
        /// <para><c>hardwareReturnType</c> is evaluated to determine what type of object to 
        /// return. Specifically if BOTH hardwareReturnType and type of underlying object 
        /// are true OR BOTH are false, then the method returns the correct type of object.</para>
        /// 
        /// </summary>
        /// <returns>null if the hardware return type theory doesn't agree with
        /// the underlying object type - otherwise the correct type of object</returns>
        DataCollectionBase CreateDataCollection(int BoardNumber, AcqParams a, int t, int n, 
            bool SlowDMA, bool STF, bool HardwareReturnType);

        /// <summary>
        /// <seealso cref="nsNorriRix.nsHardware.FPGA.Diagnostics()"/>
        /// </summary>
        string Diagnostics { get; }

        /// <summary>
        /// <seealso cref="nsNorriRix.nsHardware.FPGA.DiagnosticsBurnin()"/>
        /// </summary>
        string DiagnosticsBurnin { get; }

        /// <summary>
        /// <para>A board number assigned based on the square defined in 
        /// nsNorriRix.nsHardware.FPGA.BoardType().</para>
        /// 
        /// <seealso cref="nsNorriRix.nsHardware.FPGA.BoardType()"/>
        /// </summary>
        int SerialNumber { get; }

        /// <summary>Contains the number of bits for the board being used.</summary>
        int BitsPerSample { get; }

        /// <summary>
        /// <seealso cref="nsNorriRix.nsAPI.AL.NumWFInMemory()"/>
        /// </summary>
        UInt32 NumWFInMemory { get; }

        /// <summary>
        /// <seealso cref="nsNorriRix.nsAPI.AL.TriggerCount()"/>
        /// </summary>
        UInt32 TriggerCount { get; }

        /// <summary>
        /// Tells the hardware to start waiting for triggers.
        /// </summary>
        void EncTrigMultiShotStart();

        /// <summary>
        /// <seealso cref="nsNorriRix.nsAPI.AL.StartCollection(AcqParams,int)"/>
        /// </summary>
        void StartCollection(AcqParams ap, int trigsBetweenWFs);

        /// <summary>
        /// <seealso cref="nsNorriRix.nsAPI.AL.StopCollection()"/>
        /// </summary>
        void StopCollection();

        /// <summary>
        /// <seealso cref="nsNorriRix.nsAPI.AL.CollectFreeRunning(UInt32)"/>
        /// </summary>
        AcqResult[] CollectFreeRunning(int triggerCount);

        /// <summary>
        /// <seealso cref="nsNorriRix.nsHardware.FPGA.DiagFunction(int)"/>
        /// </summary>
        void DiagTestFunction(int type);
    }
}
