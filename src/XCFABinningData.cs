/*
 * Keeps per-trigger-region tuning values (white-balance gains, coefficients, AWB values, black
 * level) in RegionData entries, which XCFABinningData holds in a list together with one current
 * entry. Entries are found either by parameter ID or by trigger index, and
 * SetCurrentTriggerParameter finds or creates the entry for a region, makes it current and binds a
 * version-specific parameter wrapper to it. SaveSession writes the entry count, each entry under
 * its list position as set name, and the position of the current entry. RestoreSession reads those
 * same keys back to rebuild the list in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;


using ChromatixCommon;
using ChromatixFramework;



namespace XCFABinning
{
    /// <summary>
    /// One trigger region's stored values; m_ID ties the entry to a Parameter's ID and m_RegionIdx
    /// to that parameter's trigger index, and XCFABinningData looks entries up by one or the other.
    /// </summary>
    public class RegionData
    {
        protected ChromatixImage m_Image;
        protected ParameterBase m_ParameterBase;
        /// <summary>
        /// The region parameter last passed to SetCurrentTriggerParameter; it is not written to the
        /// session, so a restored entry has none until it is bound again.
        /// </summary>
        protected Parameter m_RegionParameter;
        /// <summary>
        /// Compared with Parameter.ID by XCFABinningData.GetRegionData(Parameter), and used by
        /// XCFABinningData.SaveSession to find which list position holds the current entry.
        /// </summary>
        protected UInt32 m_ID;
        /// <summary>
        /// Compared with the uint argument of XCFABinningData.GetRegionData(UInt32), which the
        /// model fills from a region's TriggerIndex.
        /// </summary>
        private int m_RegionIdx;
        protected Window m_DataWindow;
        protected float m_WBGainR;
        protected float m_WBGainG;
        protected float m_WBGainB;
        protected float m_coeff_R;
        protected float m_coeff_G;
        protected float m_coeff_B;
        protected float m_AWB_R;
        protected float m_AWB_G;
        protected float m_AWB_B;
        protected int m_blacklevel;

        //Constructor
        public RegionData()
        {
            m_Image = null;
            m_ParameterBase = null;           
            m_DataWindow = null;
            m_ID = 0;
            m_RegionIdx = 0;       
        }

        //Destructor
        ~RegionData()
        {
            m_DataWindow = null;
        }

        //...session save/restore....
        public void SaveSession(IValueStore session, string moduleName, string setName)
        {
            // Each value is stored under the module name, the set name (the list position as a
            // string, chosen by XCFABinningData.SaveSession) and a key equal to the field name;
            // RestoreSession reads the same keys, so a key renamed on one side only is no longer
            // restored.
            session.SetValue(null, null, moduleName, setName, "m_RegionIdx", m_RegionIdx);
            session.SetValue(null, null, moduleName, setName, "m_ID", m_ID);
            session.SetValue(null, null, moduleName, setName, "m_WBGainR", m_WBGainR);
            session.SetValue(null, null, moduleName, setName, "m_WBGainG", m_WBGainG);
            session.SetValue(null, null, moduleName, setName, "m_WBGainB", m_WBGainB);
            session.SetValue(null, null, moduleName, setName, "m_coeff_R", m_coeff_R);
            session.SetValue(null, null, moduleName, setName, "m_coeff_G", m_coeff_G);
            session.SetValue(null, null, moduleName, setName, "m_coeff_B", m_coeff_B);
            session.SetValue(null, null, moduleName, setName, "m_blacklevel", m_blacklevel);
        }

        public void RestoreSession(IValueStore session, string moduleName, string setName)
        {
            // The current field value is passed as the default, so a key missing from the session
            // leaves the field as it was, which is zero on a freshly constructed entry.
            m_RegionIdx = session.GetValue(null, null, moduleName, setName, "m_RegionIdx", m_RegionIdx);
            m_ID = session.GetValue(null, null, moduleName, setName, "m_ID", m_ID);
            m_WBGainR = session.GetValue(null, null, moduleName, setName, "m_WBGainR", m_WBGainR);
            m_WBGainG = session.GetValue(null, null, moduleName, setName, "m_WBGainG", m_WBGainG);
            m_WBGainB = session.GetValue(null, null, moduleName, setName, "m_WBGainB", m_WBGainB);
            m_coeff_R = session.GetValue(null, null, moduleName, setName, "m_coeff_R", m_coeff_R);
            m_coeff_G = session.GetValue(null, null, moduleName, setName, "m_coeff_G", m_coeff_G);
            m_coeff_B = session.GetValue(null, null, moduleName, setName, "m_coeff_B", m_coeff_B);
            m_blacklevel = session.GetValue(null, null, moduleName, setName, "m_blacklevel", m_blacklevel);
        }





        public void PrintDebugInfo()
        {
            StatusManager.Log("XCFABinning, PrintDebugInfo.");

            // Produces one line such as "m_RegionIdx = 2, m_ID = 7".
            string sRegion = string.Format("{0} = {1}, {2} = {3}", "m_RegionIdx", m_RegionIdx,
                "m_ID", m_ID);

            StatusManager.Log( sRegion);
            StatusManager.Log(sRegion);
        }


        /// <summary>
        /// Does nothing when p is null; otherwise stores p and builds a new wrapper from p and the
        /// module parameter, chosen by the major, minor and patch numbers supplied by the model.
        /// </summary>
        public void SetCurrentTriggerParameter(Parameter ModuleParameter, Parameter p, Parameter reserve, int major, int minor, int nPatch)
        {
            if (p != null)
            {
                // Stored before the version check, so with an unsupported version the entry keeps
                // the new region parameter while m_ParameterBase keeps its earlier value.
                m_RegionParameter = p;
                //...only version 2.0.1 is supported.
                if (major == 2 && minor == 0 && nPatch == 1)
                {
                    m_ParameterBase = new XCFABinning_201(p, ModuleParameter);
                }
                else
                {
                    // The exception is not caught here or in
                    // XCFABinningData.SetCurrentTriggerParameter, which has already made this
                    // entry current before calling.
                    throw new System.NotSupportedException("Unsupported XCFABinning parameter version.");
                }
            }
        }

        /// <summary>
        /// These accessors store and return values with no range check and raise no
        /// PropertyChanged.
        /// </summary>
        public float WBGainR
        {
            get
            {
                return m_WBGainR;
            }
            set
            {
                m_WBGainR = value;
            }
        }

        public float WBGainG
        {
            get
            {
                return m_WBGainG;
            }
            set
            {
                m_WBGainG = value;
            }
        }

        public float WBGainB
        {
            get
            {
                return m_WBGainB;
            }
            set
            {
                m_WBGainB = value;
            }
        }

        public float CoeffR
        {
            get
            {
                return m_coeff_R;
            }
            set
            {
                m_coeff_R = value;
            }
        }

        public float CoeffG
        {
            get
            {
                return m_coeff_G;
            }
            set
            {
                m_coeff_G = value;
            }
        }

        public float CoeffB
        {
            get
            {
                return m_coeff_B;
            }
            set
            {
                m_coeff_B = value;
            }
        }

        public float AWBR
        {
            get {
                return m_AWB_R;
            }
            set {
                m_AWB_R = value;
            }
        }

        public float AWBB
        {
            get
            {
                return m_AWB_B;
            }
            set
            {
                m_AWB_B = value;
            }
        }

        public float AWBG
        {
            get
            {
                return m_AWB_G;
            }
            set
            {
                m_AWB_G = value;
            }
        }

        public int BlackLevel
        {
            get
            {
                return m_blacklevel;
            }
            set
            {
                m_blacklevel = value;
            }
        }

        /// <summary>
        /// The image and the window below are held only in memory and are not part of the session.
        /// </summary>
        public ChromatixImage Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }
        public ParameterBase ParameterBase 
        {
            get
            {
                return m_ParameterBase;
            }
            set
            {
                m_ParameterBase = value;
            }
        }
        public Parameter RegionParameter
        {
            get
            {
                return m_RegionParameter;
            }
            set
            {
                m_RegionParameter = value;
            }
        }
        public UInt32 ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
        public int RegionIdx
        {
            get
            {
                return m_RegionIdx;
            }
            set
            {
                m_RegionIdx = value;
            }
        }
        public Window DataWindow
        {
            get
            {
                return m_DataWindow;
            }
            set
            {
                m_DataWindow = value;
            }
        }
    }


    /// <summary>
    /// Owns the list of region entries and the current one; the model reaches it through its Data
    /// property.
    /// </summary>
    public class XCFABinningData: INotifyPropertyChanged
    {
        /// <summary>
        /// The current entry; CreateRegionData, SetCurrentTriggerParameter and the setter change
        /// it, and RestoreSession can leave it null.
        /// </summary>
        protected RegionData m_RegionData;
        /// <summary>
        /// List order matters because SaveSession uses each entry's position as its set name, and
        /// RestoreSession rebuilds entries in that order.
        /// </summary>
        protected List<RegionData> m_RegionDataList;

        //Constructors
        public XCFABinningData()
        {
            m_RegionData = new RegionData();
            m_RegionDataList = new List<RegionData>();            
        }
        //Destructors
        ~XCFABinningData()
        {
            for (int i = 0; i < m_RegionDataList.Count; i++ )
            {
                m_RegionDataList[i] = null;
            }
            m_RegionDataList = null;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot make the call fail.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {

                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Looks the region up by ID and creates an entry if none exists, so two calls with the
        /// same parameter share one entry; that entry becomes current before the version-specific
        /// wrapper is bound.
        /// </summary>
        public void SetCurrentTriggerParameter(Parameter ModuleParameter, Parameter p, Parameter reserve, int nMajor, int nMinor, int nPatch )
        {
            if (p != null)
            {
                RegionData regionData = GetRegionData(p);
                if (regionData == null)
                {
                    regionData = CreateRegionData(p);
                    if (regionData == null)
                        return;
                }                                
                m_RegionData = regionData;
                m_RegionData.SetCurrentTriggerParameter(ModuleParameter, p, reserve, nMajor, nMinor, nPatch);
            }
        }

        /// <summary>
        /// Also makes the returned entry current, whether it already existed or was just made; an
        /// ID already in the list is never added twice.
        /// </summary>
        public RegionData CreateRegionData(Parameter p)
        {
            m_RegionData = GetRegionData(p);
            if (m_RegionData == null)
            {                
                m_RegionData = new RegionData();
                // A new entry takes its ID and trigger index from the parameter; its gains,
                // coefficients and black level start at zero.
                m_RegionData.ID = p.ID;
                m_RegionData.RegionIdx = p.TriggerIndex;
                m_RegionDataList.Add(m_RegionData);

                StatusManager.Log("Created new region: " + m_RegionData.RegionIdx.ToString() +
                    ", ID = " + m_RegionData.ID.ToString());                
            }
            return m_RegionData;
        }

        /// <summary>
        /// Linear search that returns the first entry whose ID equals p.ID, or null; p is
        /// dereferenced once for each entry, so a null p fails only when the list is not empty.
        /// </summary>
        public RegionData GetRegionData(Parameter p)
        {
            if (m_RegionDataList != null)
            {
                foreach (RegionData rd in m_RegionDataList)
                {
                    if (rd.ID == p.ID)
                    {
                        StatusManager.Log("GetRegionData, Found: regionData = " +
                            rd.RegionIdx.ToString() + " , ID = " + rd.ID.ToString());
                        rd.PrintDebugInfo();
                        return rd;
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// The int RegionIdx and the uint argument are both widened to long for the comparison, so
        /// an entry with a negative index never matches; for example -1 does not equal 4294967295.
        /// </summary>
        public RegionData GetRegionData(UInt32 RegionIdx)
        {
            //find by RegionIdx
            if (m_RegionDataList != null)
            {
                foreach (RegionData rd in m_RegionDataList)
                {                    
                    if (rd.RegionIdx == RegionIdx)
                    {
                        StatusManager.Log("GetRegionData, Found: regionData = " +
                            rd.RegionIdx.ToString() + " , ID = " + rd.ID.ToString());
                        rd.PrintDebugInfo();
                        return rd;
                    }
                }
            }
            return null;
        }


        //properties
        public RegionData RegionData
        {
            get
            {
                return m_RegionData;
            }
            set
            {
                m_RegionData = value;
            }
        }

        /// <summary>
        /// The live list is returned, not a copy; SyncModuleDataToParameter removes entries from it
        /// in place.
        /// </summary>
        public List<RegionData> RegionDataList
        {
            get
            {
                return m_RegionDataList;
            }
        }

        /// <summary>
        /// Example: three entries whose current entry has the same ID as entry 1 store RegionCount
        /// 3, sets "0", "1" and "2", and CurrentIdx 1; with no current entry, CurrentIdx stays -1.
        /// </summary>
        public void SaveSession(IValueStore session, string moduleName)
        {
            //save region datalist
            int currentIndex = -1;
            session.SetValue(null, null, moduleName, "XCFABinningData", "RegionCount", m_RegionDataList.Count);
            for (int i = 0; i < m_RegionDataList.Count; i++)
            {
                m_RegionDataList[i].SaveSession(session, moduleName, i.ToString() );
                // Matched by ID rather than by reference; if two entries shared an ID, the later
                // position would win.
                if (m_RegionData != null && m_RegionData.ID == m_RegionDataList[i].ID)
                {
                    currentIndex = i;
                }
            }
            //save current selected region
            session.SetValue(null, null, moduleName, "XCFABinningData", "CurrentIdx", currentIndex);
            DebugRegionDataList();
        }

        /// <summary>
        /// Replaces the list with entries read from the session; in the block's Init this runs
        /// after entries were made from the trigger regions, so those entries are dropped here.
        /// </summary>
        public void RestoreSession(IValueStore session, string moduleName)
        {
            //restore region datalist
            int currentIndex = -1;
            int regionCount = 0;
            // The default of zero means a session without this key rebuilds an empty list.
            regionCount = session.GetValue(null, null, moduleName, "XCFABinningData", "RegionCount", regionCount);
            m_RegionDataList.Clear();
            for (int i = 0; i < regionCount; i++ )
            {
                RegionData rd = new RegionData();
                m_RegionDataList.Add(rd);

                // Restored entries get their values and ID but no region parameter or wrapper;
                // SetCurrentTriggerParameter must find them by ID to bind them again.
                rd.RestoreSession(session, moduleName, i.ToString());                                
            }
            //restore current selected region
            currentIndex = session.GetValue(null, null, moduleName, "XCFABinningData", "CurrentIdx", currentIndex);
            // A CurrentIdx of -1 or out of range clears the selection, as no rebuilt entry was
            // selected.
            if (currentIndex >= 0 && currentIndex < regionCount)
            {
                m_RegionData = m_RegionDataList[currentIndex];
            }
            else
            {
                m_RegionData = null;
            }
            DebugRegionDataList();
        }

        /// <summary>
        /// Logs the entry count and then each entry's index and ID.
        /// </summary>
        public void DebugRegionDataList()
        {
            StatusManager.Log("RegionDataList summary.\r\n");
            if (m_RegionDataList != null)
            {
                StatusManager.Log("RegionDataList, count = " + m_RegionDataList.Count.ToString());
                foreach (RegionData rd in m_RegionDataList)
                {
                    rd.PrintDebugInfo();
                }
            }
        }
    }
}
