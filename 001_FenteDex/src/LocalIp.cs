/*
 * Classifies dotted IPv4 strings by their first two octets and keeps a static list of described
 * addresses from which getExternalIp picks one. setIpAddress appends a new entry on each call.
 * getExternalIp prefers the first external entry, then the first interior one, and returns an
 * empty string when neither exists.
 */
using System;
using System.Collections.Generic;


public class LocalIp
{
    #region getptype
    public enum TIpType
    {
        ip_local,
        ip_interior,
        ip_external,
        ip_group,
        ip_other,
    }

    public static TIpType getIpType(string ipAddress)
    {

        // Anything without exactly four dot-separated parts is logged as an error and returned as
        // ip_other.
        int len = ipAddress.Split('.').Length;
        if (len != 4)
        {
            UnityEngine.Debug.LogError("Invalid  IpAddress: " + ipAddress);

            return TIpType.ip_other;
        }

        string[] ips = new string[4];      
        ips = ipAddress.Split('.');
        string _begin = ips[0];
        string _next = ips[1];

        TIpType iptype = TIpType.ip_other;
        // Only the first two octets are read. For example, 172.20.x.x and 192.168.x.x are
        // interior, while 172.40.x.x or 192.10.x.x keep the ip_other default rather than becoming
        // external. A second octet that is not a number makes Convert.ToInt32 throw.
        switch(_begin)
        {
            case "10": { iptype= TIpType.ip_interior; break; }
            case "172":
                {
                    if (Convert.ToInt32(_next) >= 16 && Convert.ToInt32(_next) <= 31)
                    { iptype = TIpType.ip_interior; }
                }
                break;
            case "192":
                {
                    if (Convert.ToInt32(_next) == 168)
                    { iptype= TIpType.ip_interior; }
                }
                break;
            case "127": { iptype = TIpType.ip_local; break; }
            // First octets 224 and 255 are both reported as ip_group.
            case "224":
            case"255":
                { iptype=   TIpType.ip_group; break; }//multi cast
            default:
                {iptype= TIpType.ip_external; break;}
        }
        return iptype;
    }
    #endregion

    private static  List<IpDescribe> mIpAddress = new List<IpDescribe>();

    public class IpDescribe
    {
       public string       mIpAddress;
        public TIpType  mIptype;
    }
    
    public static void setIpAddress()
    {
        IpDescribe ipd=new IpDescribe();
        ipd.mIpAddress = "192.168.1.163";
        ipd.mIptype = TIpType.ip_external;
        mIpAddress.Add(ipd);
    }
    
    public static string getExternalIp()
    {
        string externalip=string.Empty;
        bool find_external = false;
        for (int i = 0; i < mIpAddress.Count; ++i)
        {
            if (mIpAddress[i].mIptype == TIpType.ip_external)
            {
                externalip = mIpAddress[i].mIpAddress;
                find_external = true;
                break;
            }                                           
        }            
        
            
        if(!find_external)
        {
            for (int i = 0; i < mIpAddress.Count; ++i)
            {
                if (mIpAddress[i].mIptype == TIpType.ip_interior)
                {
                    externalip = mIpAddress[i].mIpAddress;
                    break;
                }
            }
        }
        return externalip;
    }

}
