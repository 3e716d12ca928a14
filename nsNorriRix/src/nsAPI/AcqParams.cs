using System;

namespace nsNorriRix
{
    namespace nsAPI
    {
        /// <summary>
        /// Description of AcqParams.
        /// </summary>
        public abstract class AcqParams : ICloneable
        {
            #region enums
            public enum eAveragingMode
            {
                Software,
                Hardware
            }

            public enum eTriggerMode
            {
                Software, //0
                SMC, //1
                SMC_Sync, //2
                BNC, //3
                BNC_Sync, //4
                Encoder, //5
                Threshold, //6
                StaticHigh, //7
                Synchronous, //8
                StaticLow, //9
                Undefined, //10
                BNC_QTRIGtoSMC, //11
                BNC_wSMC_Enable, //12
                Advanced, //13
                InternalRepRate, //14
                A_Threshold, //15
                B_Threshold, //16
                ManualSoftware, //17
                SoftwareSMCOutDisable //18
            };
            #endregion

            #region public vars
            public Frequency SampleRate; // sample rate
            public eTriggerMode TriggerMode; // Trigger mode
            public int AdvancedTriggerValue;
            public byte TriggerPol; // Trigger polarity, 0 = neg, 1 = pos
            public Voltage BNCThreshold;
            public EncTrigger EncTrigger;
            public Time AcqStart; // Start Time
            public Time WaveformStart;
            public int NumberOfResultsToAverage = 0; // 0 = don't average, > 0 is the number of results to average during an acquisition
            public int MultiTriggerCount = 0;
            public Time MultiTriggerHoldoff = new Time(0);
            public ChanParams[] ChanParams; // stores the parameters for each of the channels
            public double[] WaveFormFIRFilter; // each element of the vector is a coeffcient of our FIR filter
            public bool ApplyWaveFormFIRFilter; // true = apply an FIR filter to our waveform, false = don't apply an FIR filter
            public bool AlignedAveraging; // true = copy the previous waveform average to the new average buffer, so the waveform does not get shifted due to averaging (for fixed length pulse)
                           // 	Helpful for low pass filtering.  If false, and ap.NumberOfResultsToAverage > 1, each pulse will need to rise from zero to it's true value during the averaging
            public eAveragingMode AveragingMode = eAveragingMode.Software; // Set this to Hardware if you want to average processed data in hardware (usually a lot faster!)
            public bool DisableAveraging;
            public int AcqStart_Samples;
            public int WaveformStart_Samples;
            public GateNode GateTree;
            #endregion

            #region constructors
            protected AcqParams()
            {
                SampleRate.MHz = 100;
                TriggerMode = eTriggerMode.Software;
                TriggerPol = 1;
                BNCThreshold.mV = 500;
                EncTrigger = new EncTrigger();
                WaveFormFIRFilter = new double[0];
                ApplyWaveFormFIRFilter = false;
                AlignedAveraging = false;
                NumberOfResultsToAverage = 0;
                MultiTriggerCount = 0;
                //clear the main gate tree
                GateTree = new GateNode();
            }

            protected AcqParams(AcqParams a)
            {
                lock (a)
                {
                    SampleRate = a.SampleRate;
                    TriggerMode = a.TriggerMode;
                    AdvancedTriggerValue = a.AdvancedTriggerValue;
                    TriggerPol = a.TriggerPol;
                    BNCThreshold = a.BNCThreshold;
                    EncTrigger = new EncTrigger(a.EncTrigger);
                    WaveFormFIRFilter = (double[])a.WaveFormFIRFilter.Clone();
                    ApplyWaveFormFIRFilter = a.ApplyWaveFormFIRFilter;
                    NumberOfResultsToAverage = a.NumberOfResultsToAverage;
                    AlignedAveraging = a.AlignedAveraging;
                    MultiTriggerCount = a.MultiTriggerCount;
                    MultiTriggerHoldoff = a.MultiTriggerHoldoff;
                    DisableAveraging = a.DisableAveraging;
                    AcqStart_Samples = a.AcqStart_Samples;
                    WaveformStart_Samples = a.WaveformStart_Samples;
                    AcqStart = a.AcqStart;
                    WaveformStart = a.WaveformStart;
                    AveragingMode = a.AveragingMode;
                    GateTree = (GateNode)a.GateTree.Clone();
                }
            }
            #endregion

            #region public functions

            public abstract object Clone();

            public string TrigMode
            {
                get { return TriggerMode.ToString(); }
                set
                {
                    switch (value)
                    {
                        case "SW":
                            TriggerMode = eTriggerMode.Software; 
                            break;
                        case "SWnoSMC":
                            TriggerMode = eTriggerMode.SoftwareSMCOutDisable; 
                            break;
                        case "Manual":
                            TriggerMode = eTriggerMode.ManualSoftware; 
                            break;
                        case "BNC":
                            TriggerMode = eTriggerMode.BNC; 
                            break;
                        case "BNC_Sync":
                            TriggerMode = eTriggerMode.BNC_Sync; 
                            break;
                        case "SMC":
                            TriggerMode = eTriggerMode.SMC; 
                            break;
                        case "SMC_Sync":
                            TriggerMode = eTriggerMode.SMC_Sync; 
                            break;
                        case "Threshold":
                            TriggerMode = eTriggerMode.Threshold; 
                            break;
                        case "A_Threshold":
                            TriggerMode = eTriggerMode.A_Threshold; 
                            break;
                        case "B_Threshold":
                            TriggerMode = eTriggerMode.B_Threshold; 
                            break;
                        case "Encoder":
                            TriggerMode = eTriggerMode.Encoder; 
                            break;
                        case "Advanced":
                            TriggerMode = eTriggerMode.Advanced; 
                            break;
                        default: 
                            TriggerMode = (value != null && Enum.IsDefined(typeof(eTriggerMode), value)) ? (eTriggerMode)Enum.Parse(typeof(eTriggerMode), value) : eTriggerMode.Software; 
                            break;
                    }
                }
            }

            //add a gate to the linked list
            //an ID of "ABS" will erase the current tree and replace it 
            // with the spcefied gate, ensures we don't have an abs reference gate twice
            public void AddGate(string ID, Time Start, Time Length, double Threshold, string Follows, eEdgeMode mode, int Channel, bool Rectify)
            {
                if ((GateTree == null) || (ID == "ABS"))
                {
                    GateTree = new GateNode(ID, ID, Start, Length, Threshold, mode, Channel, Rectify);
                }
                else
                {
                    // add a new node to the current tree
                    GateTree.Add(ID, ID, Start, Length, Threshold, mode, Follows, Channel, Rectify);
                }
            }
            #endregion
        }
    }
}
