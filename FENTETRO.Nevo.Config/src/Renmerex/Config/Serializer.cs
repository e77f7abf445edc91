/*
 * Generic XML serialization helpers for a class type T, built on XmlSerializer. Load reads a named
 * template stream obtained from Config. Save, XmlLoad and XmlSave work on file paths, and the Xml*
 * methods convert between objects, UTF-8 strings and byte arrays. Load, XmlLoad and
 * XmlSerializeToBytes swallow failures and return null, Save reports them as false, and the
 * remaining methods let exceptions propagate.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
	[Serializable]
	public abstract class Serializer<T> where T : class
	{
		public static T Load(string FileName)
		{
			try
			{
				T obj = default(T);
				using (Stream stream = Config.GetTemplateStream(FileName))
				{
					// The exception thrown here is caught by the surrounding handler, so a missing
					// template yields null just as a malformed one does.
					if (stream == null)
					{
						throw new Exception("Template " + FileName + " not found.");
					}
					obj = (T)(object)new XmlSerializer(typeof(T)).Deserialize(stream);
				}
				return obj;
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public virtual bool Save(string FileName)
		{
			try
			{
				// FileMode.Create overwrites an existing file, and any failure is logged through
				// Config.Debug and reported as false rather than thrown.
				using (FileStream fileStream = new FileStream(FileName, FileMode.Create))
				{
					// The serializer type here is T, matching the type Load deserializes to.
					new XmlSerializer(typeof(T)).Serialize((Stream)fileStream, (object)this);
				}
			}
			catch (Exception ex)
			{
				Config.Debug(((object)ex).ToString());
				return false;
			}
			return true;
		}

		public static T XmlDeSerialize(string xmlString, T serializableObject)
		{
			// The serializer is built from the runtime type of the passed instance, so a derived
			// instance deserializes as that derived type. The instance is used only for its type,
			// and a null one throws.
			XmlSerializer xmlSerializer = new XmlSerializer(((object)serializableObject).GetType());
			using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
			{
				return (T)(object)xmlSerializer.Deserialize((Stream)memoryStream);
			}
		}

		public static T XmlDeSerialize(string xmlString)
		{
			return XmlDeSerializeFromBytes(Encoding.UTF8.GetBytes(xmlString));
		}

		public static T XmlDeSerializeFromBytes(byte[] xmlBytes)
		{
			using (MemoryStream stream = new MemoryStream(xmlBytes))
			{
				return (T)(object)new XmlSerializer(typeof(T)).Deserialize((Stream)stream);
			}
		}

		public static T XmlLoad(string FullName)
		{
			T result = default(T);
			try
			{
				// Any failure opening, reading or deserializing the file returns null.
				StreamReader streamReader = new StreamReader((Stream)File.Open(FullName, FileMode.Open, FileAccess.Read));
				result = XmlDeSerialize(streamReader.ReadToEnd());
				streamReader.Close();
				return result;
			}
			catch
			{
				return result;
			}
		}

		public static bool XmlSave(string FullName, T serializableObject)
		{
			StreamWriter streamWriter = new StreamWriter((Stream)File.Open(FullName, FileMode.Create));
			streamWriter.Write(XmlSerialize(serializableObject));
			streamWriter.Close();
			return true;
		}

		public static string XmlSerialize(T serializableObject)
		{
			return Encoding.UTF8.GetString(XmlSerializeToBytes(serializableObject));
		}

		public static byte[] XmlSerializeToBytes(T serializableObject)
		{
			byte[] result = null;
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (XmlTextWriter textWriter = new XmlTextWriter((Stream)memoryStream, (Encoding)null))
					{
						// The runtime type is used here too, so fields of a derived type are
						// written. On failure the exception is logged and null is returned.
						new XmlSerializer(((object)serializableObject).GetType()).Serialize((XmlWriter)textWriter, (object)serializableObject);
						result = memoryStream.ToArray();
					}
				}
			}
			catch (Exception ex)
			{
				Config.DebugWriteLine(((object)ex).ToString());
			}
			return result;
		}
	}
}
