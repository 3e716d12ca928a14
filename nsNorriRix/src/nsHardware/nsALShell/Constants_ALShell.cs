using System.Text;

namespace nsNorriRix.nsHardware.nsALShell
{
    /// <summary>
    /// Constants class for AL shell, used by applications.
    /// Each derived class will be common to a particular shell and firmware set
    /// </summary>
    public class Constants_ALShell
    {
        private long _AmountOfMemory = 0;

        public Constants_ALShell(long MemoryAmount) { _AmountOfMemory = MemoryAmount; }
        //Public members
        public virtual long AmountOfMemory { get { return _AmountOfMemory; } }
        public virtual int NumChannels { get { return 1; } }
        public virtual int PrePostBoundary_AR { get { return 0; } }
        public virtual int ALengthCorrection_AR { get { return 0; } }
        public virtual int WFLengthCorrection_SR { get { return 0; } }
        public virtual int NumBytesPerSample { get { return 1; } }
        public virtual int BlockSize { get { return 1024; } }
        public virtual double SamplingRate { get { return 1000.0; } }
 
        /// <summary>
        /// Takes the AR negative, which is likely to be the number of samples to remove from the
        /// start of the 'Full_AR' data set.
        /// Beware of the different data layouts, which mean that the correction to the length
        /// is different for data pulled in  different ways, and will vary with the firmware
        /// revision. The databuffer is supposed to take care of this detail, but it cannot
        /// be guaranteed that all firmware revisions have been tested. CONFUSING :)
        /// </summary>
        public virtual int AcqOffsetCorrection_AR_10(eTriggerMode mode, int numChan)
        {
            //Need to compensate for WX trigger position
            if (numChan == 2)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return 1;
                    case eTriggerMode.ManualSoftware: return 1;
                    case eTriggerMode.SoftwareSMCOutDisable: return 1;
                    case eTriggerMode.InternalRepRate: return 1;
                    case eTriggerMode.SMC: return 3;
                    case eTriggerMode.SMC_Sync: return 3;
                    case eTriggerMode.BNC: return -22;
                    case eTriggerMode.BNC_Sync: return -22;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -38;
                    case eTriggerMode.A_Threshold: return -38;
                    case eTriggerMode.B_Threshold: return -38;
                    default: return 0;
                }
            }
            else if (numChan == 1)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return -5;
                    case eTriggerMode.ManualSoftware: return -5;
                    case eTriggerMode.SoftwareSMCOutDisable: return -5;
                    case eTriggerMode.InternalRepRate: return -5;
                    case eTriggerMode.SMC: return -2;
                    case eTriggerMode.SMC_Sync: return -2;
                    case eTriggerMode.BNC: return -28;
                    case eTriggerMode.BNC_Sync: return -28;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -44;
                    case eTriggerMode.A_Threshold: return -44;
                    case eTriggerMode.B_Threshold: return -44;
                    default: return 0;
                }
            }
            else if (numChan == 0)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return 2;
                    case eTriggerMode.ManualSoftware: return 2;
                    case eTriggerMode.SoftwareSMCOutDisable: return 2;
                    case eTriggerMode.InternalRepRate: return 2;
                    case eTriggerMode.SMC: return 8;
                    case eTriggerMode.SMC_Sync: return 8;
                    case eTriggerMode.BNC: return -43;
                    case eTriggerMode.BNC_Sync: return -43;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -76;
                    case eTriggerMode.A_Threshold: return -76;
                    case eTriggerMode.B_Threshold: return -76;
                    default: return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Takes the AR negative, which is likely to be the number of samples to remove from the
        /// start of the 'Full_AR' data set.
        /// Beware of the different data layouts, which mean that the correction to the length
        /// is different for data pulled in  different ways, and will vary with the firmware
        /// revision. The databuffer is supposed to take care of this detail, but it cannot
        /// be guaranteed that all firmware revisions have been tested. CONFUSING :)
        /// </summary>
        public virtual int AcqOffsetCorrection_AR_15(eTriggerMode mode, int numChan)
        {
            //Need to compensate for WX trigger position
            if (numChan == 2)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return 3;
                    case eTriggerMode.ManualSoftware: return 3;
                    case eTriggerMode.SoftwareSMCOutDisable: return 3;
                    case eTriggerMode.InternalRepRate: return 3;
                    case eTriggerMode.SMC: return 7;
                    case eTriggerMode.SMC_Sync: return 7;
                    case eTriggerMode.BNC: return -30;
                    case eTriggerMode.BNC_Sync: return -30;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -38;
                    case eTriggerMode.A_Threshold: return -38;
                    case eTriggerMode.B_Threshold: return -38;
                    default: return 0;
                }
            }
            else if (numChan == 1)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return -3;
                    case eTriggerMode.ManualSoftware: return -3;
                    case eTriggerMode.SoftwareSMCOutDisable: return -3;
                    case eTriggerMode.InternalRepRate: return -3;
                    case eTriggerMode.SMC: return 0;
                    case eTriggerMode.SMC_Sync: return 0;
                    case eTriggerMode.BNC: return -36;
                    case eTriggerMode.BNC_Sync: return -36;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -44;
                    case eTriggerMode.A_Threshold: return -44;
                    case eTriggerMode.B_Threshold: return -44;
                    default: return 0;
                }
            }
            else if (numChan==0)
            {
                switch (mode)
                {
                    case eTriggerMode.Software: return 8;
                    case eTriggerMode.ManualSoftware: return 8;
                    case eTriggerMode.SoftwareSMCOutDisable: return 8;
                    case eTriggerMode.InternalRepRate: return 8;
                    case eTriggerMode.SMC: return 15;
                    case eTriggerMode.SMC_Sync: return 15;
                    case eTriggerMode.BNC: return -59;
                    case eTriggerMode.BNC_Sync: return -59;
                    case eTriggerMode.Encoder: return -2;
                    case eTriggerMode.Threshold: return -76;
                    case eTriggerMode.A_Threshold: return -76;
                    case eTriggerMode.B_Threshold: return -76;
                    default: return 0;
                }
            }
            return 0;
        }

        public virtual int AcqOffsetCorrection_AR(eTriggerMode mode, int numChan,bool HighSpeed)
        {
            if (HighSpeed) return AcqOffsetCorrection_AR_15(mode, numChan);
            else return AcqOffsetCorrection_AR_10(mode, numChan);
        }

        public virtual int PrimaryDecimationCorrection_AR(int PrimaryDecimation)
        {
            switch(PrimaryDecimation)
            {
                case 0: return 0;
                case 1: return -4;
                case 2: return -5;
                case 3: return 0;
                case 4: return 0;
                default: return 0;
            }
        }

        public virtual int IntOffset_AR(int InterpFactor)
        {
            switch(InterpFactor)
            {
                case 1: return 0;
                case 2: return 4;
                case 4: return 4;
                default: throw new exHardware("<IntOffset_AR> Invalid IntFactor");
            }
        }

        public virtual int ILengthCorrection_SR(int InterpFactor)
        {
            switch (InterpFactor)
            {
                case 1: return 0;
                case 2: return 27;
                case 4: return 63;
                default: throw new exHardware("<ILengthCorrection_SR> Invalid IntFactor");
            }
        }
    }
}
