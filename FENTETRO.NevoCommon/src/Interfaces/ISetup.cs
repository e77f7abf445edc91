/*
 * Describes the setup database: region, language and OEM settings, device types and categories,
 * brands, codesets, models and test keys. Each online lookup (GetOnlineBrands,
 * GetOnlineCodesetsByBrand, GetOnlineCodesetData, GetOnlineModels) takes the same parameters as
 * its local counterpart. User configurations are stored and fetched online by email and label.
 */
using System.Collections.Generic;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Setup.SmartSearch;

namespace FENTETRO.NevoCommon.Interfaces
{
    public interface ISetup
    {
        RegionCode DatabaseRegionCode { get; set; }
        		
        string Language { get; set; }

        string OEMId { get; set; }

        #region Brand

        string[] GetBrands(string deviceTypes);

        BlasterBinary GetCodesetData(string codeset);

        string[] GetCodesetsByBrand(string deviceTypes, string brand);
        
		string GetOSMPrimaryMnemonic(string deviceType);
		
		/// <summary>
		/// Returns a success flag and fills two out lists: the primary test keys and the backup
		/// test keys for the codeset.
		/// </summary>
		bool GetCodesetTestFunctions(string codeset, 
		                             out List<int> primaryTestKeys, 
		                             out List<int> backupTestKeys);

        string[] GetDetailedTopBrands(string deviceType);
		
		List<NevoDeviceType> GetDeviceCategories();

        string GetDeviceTypeGroup(string deviceType);

        List<NevoDeviceType> GetDeviceTypes();

        string[] GetTopBrands(string deviceTypes);
        
		/// <summary>
		/// Returns a success flag, with the stored configuration bytes in the out parameter.
		/// </summary>
		bool GetUserConfigurationOnline(string email, string label, out byte[] data);

        List<ModelSearchResult> GetModels(string deviceTypes, string brand,
                                          string searchModelString, int fuzzyThreshold);

        string[] GetOnlineBrands(string deviceTypes);

        BlasterBinary GetOnlineCodesetData(string codeset);

        string[] GetOnlineCodesetsByBrand(string deviceTypes, string brand);
    		
		List<ModelSearchResult> GetOnlineModels(string deviceTypes, string brand,
                                          string searchModelString, int fuzzyThreshold);

        List<PrimaryDeviceGroup> GetSubDeviceTypes();

        bool StoreUserConfigurationOnline(string email, byte[] data, string label);

        bool SubmitReportOnline(string reportType, int reportVersion, string reportId,
                                string blasterId, byte[] data);    		

        #endregion // Brand
    }
}
