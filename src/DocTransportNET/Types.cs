// The records the module reaches by offset: declared empty, as the code never names a field.
namespace DocTransportNET
{
    /// <summary>
    /// Being empty, each of these types has a size of one byte, so the module never steps or
    /// indexes these pointers; it casts them to int and adds byte offsets. A cf is a string buffer:
    /// data at +0, length +4, capacity +8, block size +12, character size +16, as bjj reads and
    /// writes them.
    /// </summary>
    internal struct cf { internal struct WriteTo { } }
    internal struct ch { internal struct WriteTo { } }
    /// <summary>
    /// Rules are held as IntPtr in Database.DialingRules and cast to this type only to be passed
    /// on.
    /// </summary>
    internal struct CDTDialingRules { internal struct INFOTYPE { } }
    internal struct _send_info { }
    /// <summary>
    /// The same pointer type serves both a queue's 24-byte header and its 24-byte elements.
    /// </summary>
    internal struct listElement { }
    internal struct TABLEDESC { }
    internal struct RFTimeSpan { }
    internal struct SendQueue { }
    internal struct _RTL_CRITICAL_SECTION { }
    internal struct pipe_resultdata { }
    internal struct pipe_cmddata { }
    internal struct CDTActivityState { }
    internal struct CRFTableInfo { }
    internal struct CDTActivitiesInfoType { }
    internal struct RFProfile { }
    internal struct CDTDatabase { }
    internal struct _MIDL_STUB_MESSAGE { }
    internal struct brpcdata { }
    internal struct cmddata { }
    internal struct ruledata { }
    internal struct tagRPCDestinationTableInfo { }
    /// <summary>
    /// Under the Crt stub a pointer of this type carries a handle number from Handles, not a FILE's
    /// address.
    /// </summary>
    internal struct _iobuf { }
    internal struct FIND_CONTEXT_TYPE { }
    internal struct FILE_CONTEXT_TYPE { }
    internal struct FINDRULE_CONTEXT_TYPE { }
    internal struct LCRROUTEENTRY { }
    internal struct DOWNSRV_CONTEXT_TYPE { }
    internal struct DOWNSRVREASON { }
    internal struct RULEDIAGS { }
    internal struct RULETST_CONTEXT_TYPE { }
    internal struct rpcmlgeneralinfo { }
    internal struct rpcmlaccountinfo { }
    /// <summary>
    /// A 1396-byte record with the table name at +4, copied whole into and out of
    /// Database.DestinationTables.
    /// </summary>
    internal struct DestinationTableInfo { }
    /// <summary>
    /// Used only as an opaque key handle that RegOpenKeyExA fills and RegCloseKey takes back.
    /// </summary>
    internal struct HKEY__ { }
    internal struct RRegKey { }
    internal struct VERBLOCK { }
    internal struct CFileVersion { }
    internal struct HINSTANCE__ { }
    internal struct CDestinationGroups { }
    internal struct CDestinations { }
    internal struct CRFDatabase { }
    internal struct CRFMultiTableInfo { }
    internal struct _SECURITY_ATTRIBUTES { }
}

namespace DocTransportNET.ATL
{
    internal struct CRegKey { }
}

namespace DocTransportNET.a
{
    internal struct ed { }
    internal struct mr { }
}

namespace DocTransportNET.std
{
    internal struct _Container_base12 { }
    internal struct _Container_proxy { }
    internal struct _Iterator_base12 { }
    internal struct ck { }
    internal struct cm { }
    internal struct cn { }
    internal struct cp { }
    internal struct ct { }
    internal struct da { }
    internal struct dc { }
    internal struct dd { }
    internal struct de { }
    internal struct df { }
    internal struct dh { }
    internal struct di { }
    internal struct dp { }
    internal struct dr { }
    internal struct ds { }
    internal struct dt { }
    internal struct du { }
    internal struct dv { }
    internal struct dw { }
    internal struct dy { }
    internal struct dz { }
    internal struct ea { }
    internal struct eg { }
    internal struct eh { }
    internal struct ei { }
    internal struct ej { }
    internal struct ic { }
}
