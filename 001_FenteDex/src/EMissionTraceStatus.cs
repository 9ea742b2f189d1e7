/*
 * Goal of a path-finding request for a mission (GEUIFindPath parameter).
 */
public enum EMissionTraceStatus : byte
{
    MISSION_TRACE_STATUS_4_GIVEN = 4,
}
