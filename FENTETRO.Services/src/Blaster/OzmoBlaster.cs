/*
 * Drives a remote-control device over an IDataComm link, using UAPI packets and RAPI requests that
 * travel as UAPI packets. Each request is serialized and handed to the base class's
 * ExecuteCommandWithOptions. Replies arrive through the UAPI object's events, whose handlers store
 * the latest RAPI or UAPI packet under a shared lock and signal _dataReady; callers then read
 * _rapiPacket or _uapiPacket. SetDataComm has to run first: it builds the UAPI wrapper, hooks its
 * events and calls ValidateRemote, which sets _supportSendIR. That flag decides, per operation,
 * between the base-class blaster commands and RAPI requests, and between writing data whole or in
 * fragments.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Protocol;
using FENTETRO.Services.Protocol.RemoteAPI;

namespace FENTETRO.Services.Blaster
{
  /// <summary>
  /// Overrides the base blaster's write, blast, wait and command-building hooks so that the
  /// inherited command flow runs over UAPI framing.
  /// </summary>
  public class OzmoBlaster : FENTETROBlaster
  {
    private const string DefaultCodeset = "A0892";
    /// <summary>
    /// GetModeSetupRecord builds no QuicksetDevice for a mode setup record whose device ID equals
    /// this value.
    /// </summary>
    private const ushort DefaultIdNumber = 892;
    /// <summary>
    /// Used for configuration, key map and remote-info queries, whose replies are given twice as
    /// long as ResponseTimeout.
    /// </summary>
    private const int LongResponseTimeout = 2000;
    private const int ResponseTimeout = 1000;
    private const int SendKeyTimeout = 1000;
    /// <summary>
    /// Pause in milliseconds that WriteData inserts between consecutive fragments.
    /// </summary>
    private const int SendPacketInterval = 300;
    private const int TotalModeKeys = 6;
    /// <summary>
    /// Maps a device type to the mode key that RemoveModeRecord sends; several device types share
    /// one key.
    /// </summary>
    private Dictionary<byte, byte> _ModeKeyTable;
    /// <summary>
    /// Guards _rapiPacket and _uapiPacket, which the event handlers write and Blast and
    /// WaitForReply reset or read.
    /// </summary>
    private object _objLockPacket = null;
    /// <summary>
    /// After either handler runs, only one of _rapiPacket and _uapiPacket is non-null, so the reply
    /// kind can be told by which field is set.
    /// </summary>
    private RAPIPacket _rapiPacket;
    private UAPI _UAPI;
    private UAPIPacket _uapiPacket;

    public OzmoBlaster( IDataComm dataComm )
      : base( dataComm )
    {
      // Types 0x01 to 0x03 share key 2, 0x04 and 0x06 share key 3, and 0x07 to 0x0A share key 4;
      // 0x05 and anything above 0x0A are absent, so GetModeKey returns 0 for them.
      _ModeKeyTable = new Dictionary<byte, byte>();
      _ModeKeyTable.Add( 0x00, 0x01);
      _ModeKeyTable.Add( 0x01, 0x02);
      _ModeKeyTable.Add( 0x02, 0x02);
      _ModeKeyTable.Add( 0x03, 0x02);
      _ModeKeyTable.Add( 0x04, 0x03);
      _ModeKeyTable.Add( 0x06, 0x03);
      _ModeKeyTable.Add( 0x07, 0x04);
      _ModeKeyTable.Add( 0x08, 0x04);
      _ModeKeyTable.Add( 0x09, 0x04);
      _ModeKeyTable.Add( 0x0A, 0x04);

      _objLockPacket = new object();
    }

    /// <summary>
    /// Fixed at 1000 ms for this blaster, whatever the base class would use.
    /// </summary>
    protected override int WaitForBlasterTimeout
    {
      get { return 1000; }
    }

    /// <summary>
    /// TryGetValue leaves modeKey at 0 when the type is absent, so an unknown type yields 0 rather
    /// than an exception; for example 0x08 gives 4 and 0x05 gives 0.
    /// </summary>
    private byte GetModeKey( byte deviceType )
    {
      byte modeKey = 0;
      _ModeKeyTable.TryGetValue( deviceType, out modeKey );
      return modeKey;
    }

    /// <summary>
    /// Collapses RAPI statuses into the base class's return codes. Some share a code:
    /// InvalidModeSlotNumber is reported as INVALID_DEVICE_TYPE, and any status not listed becomes
    /// UNKOWN_ERROR.
    /// </summary>
    private BlasterReturnStatusCode GetRAPIStatusCode( RAPIStatus code )
    {
      BlasterReturnStatusCode retCode = BlasterReturnStatusCode.UNKOWN_ERROR;
      switch( code )
      {
        case RAPIStatus.Successful:
          retCode = BlasterReturnStatusCode.SUCCEEDED;
          break;
        case RAPIStatus.InvalidDeviceCode:
          retCode = BlasterReturnStatusCode.INVALID_DEVICE_CODE;
          break;
        case RAPIStatus.InvalidDeviceType:
          retCode = BlasterReturnStatusCode.INVALID_DEVICE_TYPE;
          break;
        case RAPIStatus.InvalidModeSlotNumber:
          retCode = BlasterReturnStatusCode.INVALID_DEVICE_TYPE;
          break;
        case RAPIStatus.InvalidAddress:
          retCode = BlasterReturnStatusCode.BAD_FDRA;
          break;
        case RAPIStatus.MemoryFull:
          retCode = BlasterReturnStatusCode.OUT_OF_MEMORY;
          break;
        case RAPIStatus.NoIRFunctionOrInvalidKeyCode:
          retCode = BlasterReturnStatusCode.LEARNING_ERROR_TIMEOUT;
          break;
        case RAPIStatus.InvalidParameters:
          retCode = BlasterReturnStatusCode.INVALID_DATA_PACKET_FORMAT;
          break;
        default:
          retCode = BlasterReturnStatusCode.UNKOWN_ERROR;
          break;
      }
      return retCode;
    }

    /// <summary>
    /// Stores the RAPI reply and clears any UAPI reply under the lock, then signals _dataReady
    /// after the lock is released so a waiting caller can read a consistent pair.
    /// </summary>
    private void HandleRAPIPacket( RAPIPacket packet )
    {
      lock( _objLockPacket )
      {
        _rapiPacket = packet;
        _uapiPacket = null;
      }
      _dataReady.Set();
    }

    /// <summary>
    /// Mirror of HandleRAPIPacket for UAPI replies: keeps the UAPI packet, drops any RAPI packet
    /// and signals the waiting caller.
    /// </summary>
    private void HandleUAPIPacket( UAPIPacket packet )
    {
      lock( _objLockPacket )
      {
        _rapiPacket = null;
        _uapiPacket = packet;
      }
      _dataReady.Set();
    }

    /// <summary>
    /// Success needs three things: the command runs, the response list is non-empty, and the stored
    /// RAPI reply reports Successful. LastReturnStatusCode changes only when a RAPI reply was
    /// stored; a UAPI-only reply leaves it as it was and returns false.
    /// </summary>
    private bool SendRAPIPacket( RAPIPacket packet )
    {
      bool retVal = false;
      List<byte> fullCmd = new List<byte>();
      List<byte> respCmd = new List<byte>();
      fullCmd.AddRange( packet.ToBytes() );
      if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x03, false, ResponseTimeout, respCmd )
        && ( respCmd != null ) && ( respCmd.Count > 0 ) )
      {
        if( _rapiPacket != null )
        {
          LastReturnStatusCode = GetRAPIStatusCode( _rapiPacket.Status );
          if( _rapiPacket.Status == RAPIStatus.Successful )
          {
            retVal = true;
          }
          else
          {
            Debug.WriteLine( "SendRAPIPacket failed: " + _rapiPacket.Status );
          }
        }
      }
      return retVal;
    }

    /// <summary>
    /// Clears both stored replies before writing, so the packet fields hold only replies received
    /// after this command went out.
    /// </summary>
    protected override bool Blast( List<byte> cmd, byte commandOptions )
    {
      Debug.WriteLine( "OzmoBlaster.Blast: " + cmd.Count.ToString() );
      lock( _objLockPacket )
      {
        _uapiPacket = null;
        _rapiPacket = null;
      }
      return WriteData( cmd.ToArray() );
    }

    /// <summary>
    /// Lays out a two-byte big-endian length covering the command byte and all parameter bytes,
    /// then the command byte, then the parameters in list order. The result is wrapped as a UAPI
    /// blaster-command packet. For example, command 0x02 with one two-byte parameter gives length 3
    /// and content 00 03 02 p0 p1. Any exception is logged and an empty list is returned.
    /// </summary>
    protected override List<byte> CreateBlasterCommand( byte command, List<List<byte>> listOfParams )
    {
      short totalLength = 0;
      List<byte> fullCmd = new List<byte>();
      for( int i = 0; i < listOfParams.Count; i++ )
      {
        totalLength += (short)( listOfParams[i].Count );
      }

      byte[] cmdContent = null;
      try
      {
        totalLength += 1; //  add for the command byte
        cmdContent = new byte[2 + totalLength];

        int index = 0;
        // High byte first, then low byte; a length of 0x0105 becomes 01 05.
        cmdContent[index++] = (byte)( ( totalLength >> 8 ) & 0xFF );
        cmdContent[index++] = (byte)( totalLength & 0xFF );
        cmdContent[index++] = command;
        for( int i = 0; i < listOfParams.Count; i++ )
        {
          List<byte> lstParams = listOfParams[i];
          // Copies each parameter list directly after the previous one, and index advances by its
          // length so the next list starts in the right place.
          Array.Copy( lstParams.ToArray(), 0, cmdContent, index, lstParams.Count );
          index += lstParams.Count;
        }
        UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket( cmdContent );
        fullCmd.AddRange( packet.ToBytes() );
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return fullCmd;
    }

    /// <summary>
    /// Unhooks both handlers so the UAPI object stops calling into this instance once it is
    /// disposed.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      _UAPI.RAPIPacketEvent -= HandleRAPIPacket;
      _UAPI.UAPIPacketEvent -= HandleUAPIPacket;
      _UAPI = null;
      base.Dispose( disposing );
    }

    protected bool SendPacket( byte[] data )
    {
      return WriteData( data );
    }

    /// <summary>
    /// Resets _dataReady before sending so that only a reply raised by this write can release a
    /// later wait. With send-IR support the bytes go out whole. Otherwise they are wrapped in one
    /// UAPI packet, split by UAPI.CreateFragments with a limit of 60, and written fragment by
    /// fragment, stopping at the first failed write. A null link or null data returns false.
    /// </summary>
    protected override bool WriteData( byte[] data )
    {
      bool retVal = false;
      try
      {
        _dataReady.Reset();
        if( ( _dataComm != null ) && ( data != null ) )
        {
          if( _supportSendIR )
          {
            retVal = _dataComm.WriteBytes( data );
          }
          else
          {
            UAPIPacket[] reports = UAPI.CreateFragments( new UAPIPacket( data ), 60 );
            // Starts as true so the loop only has to record a failure; if there are no fragments
            // at all, the result stays true.
            retVal = true;
            Debug.WriteLine( " ------------ sending fragmented UAPI packets: " + reports.Length );
            for( int i = 0; i < reports.Length; i++ )
            {
              if( !_dataComm.WriteBytes( reports[i].ToBytes(), (byte)0 ) )
              {
                retVal = false;
                break;
              }
              // temp solution - until the device supports locking & flushing its buffers.
              // waiting after a packet that is not the last packet
              if( i < reports.Length - 1 )
              {
                Thread.Sleep( SendPacketInterval );
              }
            }
          }
        }
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return retVal;
    }

    /// <summary>
    /// Without send-IR support the two-byte id is split into nibbles: the high nibble of byte 0 is
    /// the device type and the low nibble with byte 1 forms a 12-bit ID. For example {0x21, 0x05}
    /// gives type 2 and ID 0x105 = 261. At least two bytes are required.
    /// </summary>
    public override bool DeleteDownloadCode( byte[] deviceTypeNum )
    {
      bool retVal = false;
      if( _supportSendIR )
      {
        retVal = base.DeleteDownloadCode( deviceTypeNum );
      }
      else
      {
        byte dType = (byte)( ( deviceTypeNum[0] >> 4 ) & 0x0F );
        ushort id = (ushort)( ( ( deviceTypeNum[0] & 0x0F ) << 8 ) | ( deviceTypeNum[1] ) );
        retVal = SendRAPIPacket( RAPI.RemoveUpgrade( dType, id ) );
      }
      return retVal;
    }

    /// <summary>
    /// Null arguments return false without sending and leave LastReturnStatusCode unchanged. The
    /// RAPI path waits up to 3000 ms for the upload to be acknowledged and sets SUCCEEDED again on
    /// success.
    /// </summary>
    public override bool DownLoadDeviceToFDRA( byte[] deviceTypeNum, byte[] data )
    {
      bool retVal = false;
      if( ( deviceTypeNum != null ) && ( data != null ) )
      {
        if( _supportSendIR )
        {
          retVal = base.DownLoadDeviceToFDRA( deviceTypeNum, data );
        }
        else
        {
          RAPIPacket packet = RAPI.DownloadCodesetData( data );
          List<byte> fullCmd = new List<byte>();
          List<byte> respCmd = new List<byte>();
          fullCmd.AddRange( packet.ToBytes() );
          if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x02, false, 3000, respCmd )
            && ( respCmd != null ) && ( respCmd.Count > 0 ) )
          {
            if( _rapiPacket != null )
            {
              LastReturnStatusCode = GetRAPIStatusCode( _rapiPacket.Status );
              if( _rapiPacket.Status == RAPIStatus.Successful )
              {
                retVal = true;
                LastReturnStatusCode = BlasterReturnStatusCode.SUCCEEDED;
              }
              else
              {
                Debug.WriteLine( "SendRAPIPacket failed: " + _rapiPacket.Status );
              }
            }
          }
        }
      }
      return retVal;
    }

    /// <summary>
    /// Sends blaster command 0x02 carrying the raw device type and number, and lets
    /// CheckReturnPacket fill the map from the reply. If the command fails on a device without
    /// send-IR support, the map is filled with every key code from 0x01 to 0x4F (79 entries). A
    /// failure with send-IR support returns an empty list.
    /// </summary>
    public override List<byte> GetKeyMap( byte[] deviceTypeNum )
    {
      Debug.WriteLine( "GetKeyMap..." );
      List<byte> keyMap = new List<byte>();
      List<List<byte>> lstparams = new List<List<byte>>();
      List<byte> param = new List<byte>();
      List<byte> respCmd = new List<byte>();
      param.AddRange( deviceTypeNum );
      lstparams.Add( param );
      param = CreateBlasterCommand( 0x02, lstparams );
      if( ExecuteCommandWithOptions( param, (byte)RepeatType.BitRepeat, 0x02, false, LongResponseTimeout, respCmd ) )
      {
        CheckReturnPacket( respCmd, keyMap );
      }
      else if( !_supportSendIR )
      {
        for( byte i = 0x01; i < 0x50; i++ )
        {
          keyMap.Add( i );
        }
      }

      return keyMap;
    }

    /// <summary>
    /// Convenience overload that discards the parsed user record.
    /// </summary>
    public QuicksetDevice GetModeSetupRecord( byte deviceType, out REC_MODE_SETUP recordModeSetup )
    {
      USER_RECORD userRecord = null;
      recordModeSetup = null;
      return GetModeSetupRecord( deviceType, out recordModeSetup, out userRecord );
    }

    /// <summary>
    /// Requests the active configuration for one device type and parses only the first record.
    /// userRecord is set even when its parse fails. recordModeSetup is set back to null when the
    /// body is too short or cannot be parsed. It stays set when the device ID equals
    /// DefaultIdNumber, in which case the returned device is null. Exceptions while parsing are
    /// logged, and the method returns whatever was built so far.
    /// </summary>
    public QuicksetDevice GetModeSetupRecord( byte deviceType, out REC_MODE_SETUP recordModeSetup, out USER_RECORD userRecord )
    {
      QuicksetDevice device = null;
      recordModeSetup = null;
      userRecord = null;

      if( _dataComm != null )
      {
        RAPIPacket packet = RAPI.GetActiveConfig( deviceType );
        List<byte> fullCmd = new List<byte>();
        List<byte> respCmd = new List<byte>();
        fullCmd.AddRange( packet.ToBytes() );
        if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x02, false, LongResponseTimeout, respCmd )
            && ( respCmd != null ) )
        {
          if( _rapiPacket != null )
          {
            LastReturnStatusCode = GetRAPIStatusCode( _rapiPacket.Status );
            if( _rapiPacket.Status == RAPIStatus.Successful )
            {
              byte[] returnValues = _rapiPacket.RAPIPayload;
              Debug.WriteLine( "GetModeSetupRecord successful... " );
              if( returnValues != null )
              {
                try
                {
                  int index = 1;// skip the record count number
                  userRecord = new USER_RECORD();
                  // service record
                  if( userRecord.Load( returnValues, ref index ) )
                  {
                    if( userRecord.RecordHeader.RecordType == RAPIRecordType.REC_MODE_SETUP )
                    {
                      Debug.WriteLine( "GetModeSetupRecords Parsing USER RECORD - REC_MDOE_SETUP record..." );
                      int index1 = 0;
                      // mode setup record
                      recordModeSetup = new REC_MODE_SETUP();
                      // The record body must be at least as long as a mode setup record, so Load
                      // is not asked to read past the end of Data.
                      if( ( userRecord.Data != null ) && ( userRecord.Data.Length >= recordModeSetup.Size ) )
                      {
                        if( recordModeSetup.Load( userRecord.Data, ref index1 ) )
                        {
                          Debug.WriteLine( "GetModeSetupRecords: parsing Mode Setup record successful" );
                          // A matching ID still leaves recordModeSetup filled for the caller; only
                          // the QuicksetDevice is withheld.
                          if( recordModeSetup.DeviceCode.ID != DefaultIdNumber )
                          {
                            device = new QuicksetDevice( recordModeSetup );
                            Debug.WriteLine( "GetModeSetupRecords: parsing Mode Setup record successful - " + device.Tag );
                          }
                          else
                          {
                            Debug.WriteLine( "GetModeSetupRecords: parsing Mode Setup record - DEFAULT ID, IGNORE IT!" );
                          }
                        }
                        else
                        {
                          recordModeSetup = null;
                          Debug.WriteLine( "GetModeSetupRecords:  Failed to parse REC_MODE_SETUP..." );
                        }
                      }
                      else
                      {
                        recordModeSetup = null;
                        Debug.WriteLine( "GetModeSetupRecords Mode setup records size is too short..." );
                      }
                    }
                    else
                      Debug.WriteLine( "GetModeSetupRecords: RecordType is noe REC_MODE_SETUP - " + userRecord.RecordHeader.RecordType );
                  }
                  else
                  {
                    Debug.WriteLine( "GetModeSetupRecords: Failed to parse USER RECORD..." );
                  }
                }
                catch( Exception exc )
                {
                  Debug.WriteLine( exc.ToString() );
                }
              }
            }
            else
            {
              Debug.WriteLine( "GetModeSetupRecords failed: " + _rapiPacket.Status );
            }
          }
        }
      }
      return device;
    }

    /// <summary>
    /// Convenience overload that discards the list of user records.
    /// </summary>
    public List<QuicksetDevice> GetModeSetupRecords( out List<REC_MODE_SETUP> modeRecords )
    {
      List<USER_RECORD> userRecords = null;
      modeRecords = null; 
      return GetModeSetupRecords( out modeRecords, out userRecords );
    }

    /// <summary>
    /// Requests the whole active configuration: the payload holds a count byte followed by that
    /// many user records back to back, with index carried from one Load to the next. Parsing stops
    /// at the first record that fails to load, is not a mode setup record or has an invalid body,
    /// and records read before it are kept. userRecords gets every mode setup record, modeRecords
    /// only those whose body parsed, and the returned devices only those with a non-empty Tag. All
    /// three lists are non-null even on failure.
    /// </summary>
    public List<QuicksetDevice> GetModeSetupRecords( out List<REC_MODE_SETUP> modeRecords, out List<USER_RECORD> userRecords )
    {
      List<QuicksetDevice> quicksetDevices = new List<QuicksetDevice>();
      modeRecords = new List<REC_MODE_SETUP>();
      userRecords = new List<USER_RECORD>();

      if( _dataComm != null )
      {
        RAPIPacket packet = RAPI.GetActiveConfig();
        List<byte> fullCmd = new List<byte>();
        List<byte> respCmd = new List<byte>();
        fullCmd.AddRange( packet.ToBytes() );
        if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x02, false, LongResponseTimeout, respCmd )
            && ( respCmd != null ) )
        {
          if( _rapiPacket != null )
          {
            LastReturnStatusCode = GetRAPIStatusCode( _rapiPacket.Status );
            if( _rapiPacket.Status == RAPIStatus.Successful )
            {
              byte[] returnValues = _rapiPacket.RAPIPayload;
              Debug.WriteLine( "GetModeSetupRecords successful... " );
              if( returnValues != null )
              {
                try
                {
                  // The count is one unsigned byte, 0 to 255. An empty payload throws here, and
                  // the catch below turns that into empty results.
                  int quicksetcount = returnValues[0];
                  Debug.WriteLine( "GetModeSetupRecords Records count = " + quicksetcount.ToString() );
                  int index = 1;
                  for( int i = 0; i < quicksetcount; i++ )
                  {
                    USER_RECORD record = new USER_RECORD();
                    // service record
                    if( record.Load( returnValues, ref index ) )
                    {
                      if( record.RecordHeader.RecordType == RAPIRecordType.REC_MODE_SETUP )
                      {
                        userRecords.Add( record );
                        Debug.WriteLine( "GetModeSetupRecords Parsing USER RECORD - REC_MDOE_SETUP record..." );
                        int index1 = 0;
                        // mode setup record
                        REC_MODE_SETUP modeRecord = new REC_MODE_SETUP();
                        if( ( record.Data != null ) && ( record.Data.Length >= modeRecord.Size ) )
                        {
                          if( modeRecord.Load( record.Data, ref index1 ) )
                          {
                            Debug.WriteLine( "GetModeSetupRecords: parsing Mode Setup record successful" );
                            modeRecords.Add( modeRecord );
                            QuicksetDevice device = new QuicksetDevice( modeRecord );
                            Debug.WriteLine( "GetModeSetupRecords: parsing Mode Setup record successful - " + device.Tag );
                            if( !string.IsNullOrEmpty( device.Tag ) )
                            {
                              quicksetDevices.Add( device );
                            }
                          }
                          else
                          {
                            Debug.WriteLine( "GetModeSetupRecords:  Failed to parse REC_MODE_SETUP..." );
                            break;
                          }
                        }
                        else
                        {
                          Debug.WriteLine( "GetModeSetupRecords Mode setup records size is too short..." );
                          break;
                        }
                      }
                      else
                      {
                        Debug.WriteLine( "GetModeSetupRecords: RecordType is noe REC_MODE_SETUP - " + record.RecordHeader.RecordType );
                        break;
                      }
                    }
                    else
                    {
                      Debug.WriteLine( "GetModeSetupRecords: Failed to parse USER RECORD..." );
                      break;
                    }
                  }
                }
                catch( Exception exc )
                {
                  Debug.WriteLine( exc.ToString() );
                }
              }
            }
            else
            {
              Debug.WriteLine( "GetModeSetupRecords failed: " + _rapiPacket.Status );
            }
          }
        }
      }
      return quicksetDevices;
    }

    /// <summary>
    /// The payload is a count byte followed by three bytes per entry, each loaded as a DEVICE and
    /// converted to a codeset string and then to a short ID. The length check requires count*3+1
    /// bytes; for example, a count of 4 needs at least 13 bytes, and a shorter payload yields an
    /// empty list.
    /// </summary>
    public override List<short> ListAllUpgradeCodes()
    {
      Debug.WriteLine( "listAllUpgradeCodes..." );
      List<short> codes = new List<short>();
      RAPIPacket packet = RAPI.ListeAllUpgrade();
      List<byte> fullCmd = new List<byte>();
      List<byte> respCmd = new List<byte>();
      fullCmd.AddRange( packet.ToBytes() );
      if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x03, false, LongResponseTimeout, respCmd )
        && ( respCmd != null ) )
      {
        if( _rapiPacket != null )
        {
          LastReturnStatusCode = GetRAPIStatusCode( _rapiPacket.Status );
          if( _rapiPacket.Status == RAPIStatus.Successful )
          {
            byte[] returnValues = _rapiPacket.RAPIPayload;
            if( returnValues != null )
            {
              try
              {
                int count = returnValues[0];
                if( returnValues.Length >= ( count * 3 + 1 ) )
                {
                  int index = 1;
                  for( int i = 0; i < count; i++ )
                  {
                    DEVICE device = new DEVICE();
                    // An entry that fails to load is skipped without being added, and the loop
                    // moves on to the next one.
                    if( device.Load( returnValues, ref index ) )
                    {
                      string codeset = DeviceTypeHelper.GetCodeset( device.DeviceType, device.ID );
                      short codesetID = DeviceTypeHelper.ConvertCodesetToShort( codeset );
                      Debug.WriteLine( "Upgrade code: " + codeset );
                      codes.Add( codesetID );
                    }
                  }
                }
              }
              catch( Exception exc )
              {
                Debug.WriteLine( exc.ToString() );
              }
            }
          }
          else
          {
            Debug.WriteLine( "ListAllUpgradeCodes failed: " + _rapiPacket.Status.ToString() );
          }
        }
      }
      return codes;
    }

    /// <summary>
    /// Returns false without sending anything, whatever reset command is given.
    /// </summary>
    public override bool MasterReset( MasterResetCommand resetCommand )
    {
      return false;
    }

    /// <summary>
    /// Builds a user record with flag 0xFF and the given mode key, whose body is a mode setup
    /// record carrying the device type, device code and the audio, video and channel mode keys.
    /// Brand and model are left null. NextRecord is set to the header size plus the body size. The
    /// serialized record is sent with RAPI.RecordSet, and exceptions are logged with false
    /// returned.
    /// </summary>
    public bool ModeSetup( byte modeDevice, byte modeKey, ushort deviceCode, byte audioDevice, byte videoDevice, byte chanDevice )
    {
      bool retVal = false;
      try
      {
        USER_RECORD urecord = new USER_RECORD();
        urecord.RecordHeader.RecordType = RAPIRecordType.REC_MODE_SETUP;
        urecord.RecordHeader.RecordFlag = 0xFF;
        urecord.RecordHeader.ModeKey = modeKey;
        urecord.RecordHeader.RegularKey = 0;
        REC_MODE_SETUP setupRecord = new REC_MODE_SETUP();
        setupRecord.DeviceCode = new DEVICE();
        setupRecord.DeviceCode.DeviceType = modeDevice;
        setupRecord.DeviceCode.ID = deviceCode;
        setupRecord.AudioModeKey = audioDevice;
        setupRecord.VideoModeKey = videoDevice;
        setupRecord.ChannelModeKey = chanDevice;
        setupRecord.Brand = null;
        setupRecord.Model = null;
        setupRecord.ModeFlag = 0xFF;
        urecord.Data = setupRecord.GetBytes();
        urecord.RecordHeader.NextRecord = (ushort)( urecord.RecordHeader.Size + setupRecord.Size );
        retVal = SendRAPIPacket( RAPI.RecordSet( urecord.GetBytes() ) );
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return retVal;
    }

    /// <summary>
    /// Reads the current mode setup records first and then removes them one at a time by mode key,
    /// stopping at the first removal that fails. With no records on the device, nothing is sent and
    /// the result is true.
    /// </summary>
    public bool RemoveAllModeRecords()
    {
      bool retVal = false;
      try
      {
        byte numberOfRecords = 3; // only send a mode key on remove command
        RECORD_HEADER removeRecord = new RECORD_HEADER();
        removeRecord.RecordType = RAPIRecordType.REC_MODE_SETUP;
        // One leading count byte plus one record header. The buffer is reused for every record,
        // and only the ModeKey bytes change between sends.
        byte[] rcr = new byte[removeRecord.Size + 1];
        rcr[0] = numberOfRecords;

        retVal = true;
        List<REC_MODE_SETUP> modeRecords = null;
        List<USER_RECORD> userRecords = null;
        List<QuicksetDevice> quicksetDevices = GetModeSetupRecords( out modeRecords, out userRecords );
        if( userRecords != null )
        {
          for( int i = 0; i < userRecords.Count; i++ )
          {
            USER_RECORD userRecord = userRecords[i];
            removeRecord.ModeKey = userRecord.RecordHeader.ModeKey;
            Array.Copy( removeRecord.GetBytes(), 0, rcr, 1, removeRecord.Size );
            Debug.WriteLine( "Removing Mode Record: " + removeRecord.ModeKey );
            if( !SendRAPIPacket( RAPI.RecordRemove( rcr ) ) )
            {
              Debug.WriteLine( "FAILED to remove Mode Record: " + removeRecord.ModeKey );
              retVal = false;
              break;
            }
          }
        }
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return retVal;
    }

    /// <summary>
    /// Sends nothing and returns false when no data link is set.
    /// </summary>
    public bool RemoveAllUpgradeCodes()
    {
      bool retVal = false;
      Debug.WriteLine( "RemoveAllUpgradeCodes..." );
      if( _dataComm != null )
      {
        retVal = SendRAPIPacket( RAPI.RemoveAllUpgradeCodes() );
      }
      return retVal;
    }

    /// <summary>
    /// Translates the device type into a mode key through _ModeKeyTable, so an unlisted type sends
    /// a removal for mode key 0.
    /// </summary>
    public bool RemoveModeRecord( byte modeDevice )
    {
      bool retVal = false;
      try
      {
        byte numberOfRecords = 3; // only send a mode key on remove command
        RECORD_HEADER record = new RECORD_HEADER();
        record.ModeKey = GetModeKey( modeDevice );
        record.RecordType = RAPIRecordType.REC_MODE_SETUP;
        byte[] rcr = new byte[record.Size + 1];
        rcr[0] = numberOfRecords;
        Array.Copy( record.GetBytes(), 0, rcr, 1, record.Size );
        retVal = SendRAPIPacket( RAPI.RecordRemove( rcr ) );

      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return retVal;
    }

    /// <summary>
    /// The base send always runs; its result is passed back only when the device supports sending
    /// IR, and otherwise the call reports success.
    /// </summary>
    public override bool SendKey( byte[] deviceTypeNum, byte keyCode, byte keyFlag, byte[] irCode )
    {
      // if OZMO - send UAPI notification to remote only(success or not) - it does not send IR
      bool retVal = base.SendKey( deviceTypeNum, keyCode, keyFlag, irCode );
      if( !_supportSendIR )
      {
        retVal = true;
      }
      return retVal;
    }

    /// <summary>
    /// Does nothing when the same link is passed again. A previous link has its handlers removed
    /// and is disconnected before the new one is attached. A new UAPI wrapper is created even for a
    /// null link, but validation and the version query run only for a non-null one, so a null link
    /// leaves IsValid as it was.
    /// </summary>
    public override void SetDataComm( IDataComm dataComm )
    {
      try
      {
        if( dataComm != _dataComm )
        {
          if( _dataComm != null ) // temp - clean up for last data comm
          {
            _UAPI.RAPIPacketEvent -= HandleRAPIPacket;
            _UAPI.UAPIPacketEvent -= HandleUAPIPacket;
            _dataComm.Disconnect();
            _dataComm = null;
          }
          _dataComm = dataComm;
          _UAPI = new UAPI( dataComm );
          _UAPI.RAPIPacketEvent += HandleRAPIPacket;
          _UAPI.UAPIPacketEvent += HandleUAPIPacket;
          if( dataComm != null )
          {
            this.BlasterType = BlasterType.PCSimulation;
            _isLocalIRBlaster = false;
            // ValidateRemote sets _supportSendIR, which the later calls rely on to pick their
            // route, so it has to run before GetVersion.
            IsValid = ValidateRemote();
            if( IsValid )
            {
              GetVersion();
              _currentBlasterLockStatus = BlasterLockStatus.Normal;
            }
          }
        }
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
    }

    /// <summary>
    /// Only sends the wake-up command when a stop is pending, using repeat option 0x14 and a
    /// three-byte response, and clears the pending flag only if the command succeeds. With no stop
    /// pending it returns the two bytes 01 00 without contacting the device.
    /// </summary>
    public override List<byte> StopIR()
    {
      Debug.WriteLine( "stopIR... " );
      List<byte> returnCodeData = null;
      try
      {
        if( RequiresStopIr )
        {
          byte respLength = 3;
          returnCodeData = new List<byte>();
          List<byte> fullCmd = new List<byte>();
          UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket( NEVO_CMD_WAKEUP );
          fullCmd.AddRange( packet.ToBytes() );
          if( ExecuteCommandWithOptions( fullCmd, 0x14, respLength, true, NEVO_BLASTER_STOPIR_TIMEOUT, returnCodeData ) )
          {
            SetRequiresStopIr( false );
          }
        }
        else
        {
          returnCodeData = new List<byte>();
          returnCodeData.Add( 0x01 );
          returnCodeData.Add( 0x00 );
        }
      }
      catch( Exception exc )
      {
        Debug.WriteLine( exc.ToString() );
      }
      return returnCodeData;
    }

    /// <summary>
    /// The remote counts as valid when a UAPI reply is stored after the remote-info request. Opcode
    /// 69 enables send-IR support and opcode 70 disables it; any other opcode leaves the flag
    /// unchanged but still reports valid.
    /// </summary>
    public bool ValidateRemote()
    {
      bool retVal = false;
      if( _dataComm != null )
      {
        UAPIPacket packet = UAPIPacket.GetRemoteInfo();
        List<byte> fullCmd = new List<byte>();
        List<byte> respCmd = new List<byte>();
        fullCmd.AddRange( packet.ToBytes() );
        if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x02, false, LongResponseTimeout, respCmd ) && ( _uapiPacket != null ) )
        {
          Debug.WriteLine( "Remote is valid..." );
          if( _uapiPacket.OpCode == 69 )
          {
            _supportSendIR = true;
          }
          else if( _uapiPacket.OpCode == 70 )
          {
            _supportSendIR = false;
          }
          retVal = true;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Waits up to the given time and then reads whatever reply is stored, whether or not the wait
    /// was signalled. A UAPI payload is returned in preference to raw RAPI data, and null is
    /// returned when neither is present or no link is set.
    /// </summary>
    public override byte[] WaitForReply( int milliSeconds )
    {
      byte[] data = null;
      if( _dataComm != null )
      {
        Debug.WriteLine( "Wait for reply: " + milliSeconds );
        WaitForEvent( milliSeconds );
        lock( _objLockPacket )
        {
          if( _uapiPacket != null )
          {
            data = _uapiPacket.Payload;
          }
          else
          if( _rapiPacket != null )
          {
            data = _rapiPacket.GetRawData;
          }
        }
      }
      return data;
    }

    /// <summary>
    /// Sends the wake-up blaster command, and clears the pending stop-IR flag whether or not the
    /// command succeeded.
    /// </summary>
    public override bool WakeUp()
    {
      bool retVal = false;
      if( _dataComm != null )
      {
        UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket( NEVO_CMD_WAKEUP );
        List<byte> fullCmd = new List<byte>();
        List<byte> respCmd = new List<byte>();
        fullCmd.AddRange( packet.ToBytes() );
        if( ExecuteCommandWithOptions( fullCmd, (byte)RepeatType.BitRepeat, 0x0003, false, ResponseTimeout, respCmd ) )
        {
          retVal = true;
        }
        SetRequiresStopIr( false );
      }
      return retVal;
    }
  }
}
