/*
 * Declares StrangeIoC request signals sent from the lobby and the table: room auto-pick, creating
 * a normal or private table with an int and a CreateTableRequest, play now, leaving and passing.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.signals
{
    public class InvitableUserListRequestSignal : strange.extensions.signal.impl.Signal { }
	
	public class AutoPickRoomRequestSignal : strange.extensions.signal.impl.Signal { }
	
	public class AutoPickRoomSignal : strange.extensions.signal.impl.Signal { }
    public class AutoPickRoomResponseSignal : strange.extensions.signal.impl.Signal<AutoPickRoomResponse> { }

    public class LobbyCreateTableRequestSignal : strange.extensions.signal.impl.Signal<int, CreateTableRequest> { }

    public class LobbyCreatePrivateTableRequestSignal : strange.extensions.signal.impl.Signal<int, CreateTableRequest> { }

    public class LobbyPlayNowRequestSignal : strange.extensions.signal.impl.Signal<int> { }

    public class LeaveTableRequestSignal : strange.extensions.signal.impl.Signal { }

    /// <summary>
    /// The matching PassResponse arrives through PassResponseSignal and PassSignal.
    /// </summary>
    public class PassRequestSignal : strange.extensions.signal.impl.Signal<int> { }
}
