using System.Windows;
using System.Windows.Controls;
using ChromatixFramework;

namespace XCFABinning
{
    public class EntryPoint
    {

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public EntryPoint()
        {
        }
        #endregion Constructors

        /// <summary>
        /// This method creates our module, within our XCFABinning_Block
        /// </summary>
        /// <returns></returns>
        public IChromatixModule GetModule()
        {
            // A new block, and with it a new model and data, is created on every call.
            return new XCFABinningBlock();
            
        }
    }
}
