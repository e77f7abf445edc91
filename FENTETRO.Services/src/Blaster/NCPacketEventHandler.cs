namespace FENTETRO.Services.Blaster
{
    //
    // Define an event handler for NCPacket events
    //
    public delegate void NCPacketEventHandler(object sender, NCPacket packet);
}
