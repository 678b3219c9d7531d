// The records the module reaches by offset: declared empty, as the code never names a field.
namespace DocTransportNET
{
    internal struct AnsiString { internal struct WriteTo { } }
    internal struct WideString { internal struct WriteTo { } }
    internal struct CDTDialingRules { internal struct INFOTYPE { } }
    internal struct _send_info { }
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
    internal struct DestinationTableInfo { }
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
    internal struct Chars256 { }
    internal struct Chars350 { }
}

namespace DocTransportNET.ATL
{
    internal struct CRegKey { }
}

namespace DocTransportNET.std
{
    internal struct _Container_base12 { }
    internal struct _Container_proxy { }
    internal struct _Iterator_base12 { }
    internal struct StringSet { }
    internal struct List { }
    internal struct StringTree { }
    internal struct Map { }
    internal struct StringNode { }
    internal struct Deque { }
    internal struct ListNode { }
    internal struct TreeNode { }
    internal struct TreeStorage { }
    internal struct MapTree { }
    internal struct MapNode { }
    internal struct MapStorage { }
    internal struct TreeValue { }
    internal struct ProxyOwner { }
    internal struct DatabasePointerAllocator { }
    internal struct IteratorOwner { }
    internal struct ListStorage { }
    internal struct ListBase { }
    internal struct TreeNodeAllocator { }
    internal struct DatabasePointerArrayAllocator { }
    internal struct TreeBase { }
    internal struct ListNodeAllocator { }
    internal struct TreeNodeOwner { }
    internal struct MapNodeOwner { }
    internal struct MapBase { }
    internal struct MapNodeAllocator { }
    internal struct ContainerProxyAllocator { }
}
