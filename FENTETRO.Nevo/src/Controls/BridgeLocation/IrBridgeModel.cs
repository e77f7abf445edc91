/*
 * Holds one IR bridge's blaster info together with its status and associated room; the status and
 * room can be changed later, while the blaster info is fixed once constructed.
 */
using FENTETRO.Services.Blaster;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.BridgeLocation
{
	public class IrBridgeModel
	{
		internal IrBridgeModel(IrBridgeStatus status, BlasterInfo blasterInfo, Room associatedRoom)
		{
			Status = status;
			BlasterInfo = blasterInfo;
            AssociattedRoom = associatedRoom;
		}

		public BlasterInfo BlasterInfo
		{
			get;
			private set;
		}

		public IrBridgeStatus Status
		{
			get;
			set;
		}

        public Room AssociattedRoom
        {
            get;
            set;
        }
	}
}
