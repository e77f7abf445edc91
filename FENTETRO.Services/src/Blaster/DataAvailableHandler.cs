/*
 * Data-available delegate; it passes only the sender, so the bytes are fetched separately, e.g.
 * via IDataComm.ReadBytes.
 */
using System;

namespace FENTETRO.Services.Blaster
{
    public delegate void DataAvailableHandler(Object sender);
}
