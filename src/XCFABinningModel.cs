/*
 * Owns the module's XCFABinningData and links it to the module's parameters: the module's version
 * numbers choose the parameter wrapper, and each trigger region passed to
 * SetCurrentTriggerParameter gets an entry. ReMapModuleDataID and SyncModuleDataToParameter
 * reconcile stored entries with the module's current trigger regions, matching by trigger index
 * and by ID respectively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChromatixCommon;
using ChromatixFramework;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;


namespace XCFABinning
{
    public class XCFABinningModel: ChromatixModel
    {
     
        protected XCFABinningData m_data;

        public XCFABinningModel()
        {
            m_data = new XCFABinningData();            
        }

        ~XCFABinningModel()
        {            
        }

        /// <summary>
        /// called when the ISP block is removed from the chromatix file.
        /// </summary>
        public override void OnDestroy()
        {
            Cleanup();
        }

        public void Cleanup()
        {
            // Dropping the data loses every entry; the Data getter then creates an empty one on
            // its next use.
            m_data = null;
        }

        /// <summary>
        /// called when ISP block model is created. 
        /// </summary>
        public override void OnCreate()
        {
        }

        /// <summary>
        /// Return the major version number - read-only
        /// </summary>
        public UInt16 Major
        {
            get
            {
                return Module.GetMajorVersion();
            }
        }

        /// <summary>
        /// Return the minor version number - read-only
        /// </summary>
        public UInt16 Minor
        {
            get
            {
                return Module.GetMinorVersion();
            }
        }

        /// <summary>
        /// Return the patch version number - read-only
        /// </summary>
        public UInt16 Patch
        {
            get
            {
                return Module.GetPatchVersion();
            }
        }
                
        public void SetCurrentTriggerParameter(Parameter parameter)
        { 
               // Nothing happens for a null parameter or when the module has no core parameter;
               // the version triple read from the module decides which wrapper RegionData builds.
               if (parameter != null && TriggerParameterRoot != null)
               {
                   Data.SetCurrentTriggerParameter(Module.ModuleParameter, parameter, TriggerParameterRoot.ReserveParameter,
                                                   this.Major, this.Minor, this.Patch);
               }
        }

        public Parameter TriggerParameterRoot
        {
            get
            {
             return Module.ModuleParameter.CoreParameter;
            }
        }

        public XCFABinningData Data
        {
            get 
            { 
                // Created on demand, so callers of Data never see null.
                if (m_data == null) 
                    m_data = new XCFABinningData();
                return m_data; 
            }
            set { m_data = value; }
        }

        /// <summary>
        /// Matches entries to regions by trigger index and copies each region's current ID into its
        /// entry, so later lookups by ID find it; regions with no entry at that index get a new
        /// one. Example: an entry with index 2 and ID 5 meets a region with index 2 and ID 9 and
        /// keeps index 2 with ID 9.
        /// </summary>
        public void ReMapModuleDataID()
        {
            Parameter[] regions = Module.ModuleParameter.TriggerRegions;

            RegionData regionData = null;
            //remap id from saved project to current project
            foreach (Parameter region in regions)
            {
                regionData = Data.GetRegionData((UInt32)region.TriggerIndex);

                if (regionData != null)
                {
                    regionData.ID = region.ID;
                }
                else
                {
                    SetCurrentTriggerParameter(region);
                }

            }
        }


        /// <summary>
        /// Matches entries to regions by ID and copies each region's current trigger index into its
        /// entry; regions without an entry get one, then entries whose ID belongs to no region are
        /// removed.
        /// </summary>
        public void SyncModuleDataToParameter()
        {
            Parameter[] regions = Module.ModuleParameter.TriggerRegions;

            RegionData regionData = null;
            //sync region index from current project
            foreach (Parameter region in regions)
            {
                regionData = Data.GetRegionData(region);

                if (regionData != null)
                {
                    regionData.RegionIdx = region.TriggerIndex;                    
                }
                else
                {
                    SetCurrentTriggerParameter(region);
                }
            }

            //remove region data whose trigger region no longer exists
            List<RegionData> regionDatalist = Data.RegionDataList;
            Boolean bFound = false;
            // Walking backwards keeps RemoveAt from shifting entries not yet visited; in a list of
            // four where entries 1 and 3 are stale, 3 is removed first, then 1.
            for (int i = regionDatalist.Count - 1; i >= 0; i--)
            {
                bFound = Array.Exists(regions, element => element.ID == regionDatalist[i].ID);

                if (!bFound)
                {
                    regionDatalist.RemoveAt(i);
                }
            }            

            StatusManager.Log("Ended SyncModuleDataToParameter.");

            Data.DebugRegionDataList();

            
        }

        
    }
}
