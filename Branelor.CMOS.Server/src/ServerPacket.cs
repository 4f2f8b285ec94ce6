/*
 * Wraps either a spike packet or a stream event for the server queue; Content tells which one is
 * set, and the other property stays null.
 */
using Branelor.DataStream;

namespace Branelor.CMOS.Server
{
  public class ServerPacket
  {
    public enum enContent { Spikes, Event };

    public SpikePacket Spikes { get; private set; } = null;
    public Branelor.CMOS.StreamIO.Event Event { get; private set; } = null;
    public enContent Content { get; private set; } = enContent.Spikes;

    public ServerPacket(SpikePacket spikes)
    {
      Spikes = spikes;
      Content = enContent.Spikes;
    }

    public ServerPacket(Branelor.CMOS.StreamIO.Event evt)
    {
      Event = evt;
      Content = enContent.Event;
    }
  }
}
