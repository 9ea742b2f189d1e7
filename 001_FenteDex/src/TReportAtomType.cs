/*
 * One report atom kind, DeviceInfo, followed by its count member.
 */
using UnityEngine;


enum TReportAtomType
{
    [AtomDescription("发送列表中设备信息", typeof(int), 2)]DeviceInfo,
    Nb_ReprotActionType
}
