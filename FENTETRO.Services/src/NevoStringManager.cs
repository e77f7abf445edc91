/*
 * Static front for string resources and the Android application context, all delegated to an
 * INevoStringManager set by InitStringManager. Until one is set, arrays and the context are null
 * and single strings are empty.
 */
using System;
using System.Xml.Serialization;

using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.NevoCommon;

namespace FENTETRO.Services
{
	public class NevoStringManager
	{
		static private INevoStringManager _stringManager;

		static public string[] GetResourceArrayStrings(string id)
		{
			string[] strings = null;
			if (_stringManager != null)
			{
				strings = _stringManager.GetResourceArray(id);
			}
			return strings;
		}

		static public string GetResourceString(string id)
		{
			string str = String.Empty;
			if (_stringManager != null)
			{
				str = _stringManager.GetResourceString(id);
			}
			return str;
		}

		/// <summary>
		/// Calling it again replaces the instance, and passing null restores those defaults.
		/// </summary>
		static public void InitStringManager(INevoStringManager strMgr)
		{
			_stringManager = strMgr;
		}

        static public Android.Content.Context ApplicationContext
        {
            get {
                if (_stringManager != null)
                {
                    return _stringManager.ApplicationContext;
                }
                return null;
            }
        }
    }
}
