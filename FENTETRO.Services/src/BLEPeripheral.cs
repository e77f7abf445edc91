/*
 * Holds a peripheral's name and UUID text, set only by the constructor, exposed read-only.
 */
using Android.Widget;

public class BLEPeripheral
{
   public string UUIDText { get { return _uuid; } }
   public string Name { get { return _name; } }
   string _name = string.Empty;
   string _uuid = string.Empty;
    public BLEPeripheral(string name, string uuid)
    {
    _name = name;
    _uuid = uuid;
   }
}
