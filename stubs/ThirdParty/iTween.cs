// Stand-in for iTween (tweening library for Unity), only the calls the client makes: Hash, ScaleTo, ShakePosition.
// Without a frame loop the tween lands at once: ScaleTo sets the final scale, ShakePosition (which ends where it
// started) leaves the position, and both then send "oncomplete" with "oncompleteparams" like the real one does at its end.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null)
            return;
        if (args.Contains("scale"))
        {
            target.transform.localScale = (Vector3)args["scale"];
        }
        else
        {
            Vector3 scale = target.transform.localScale;
            if (args.Contains("x"))
                scale.x = ToFloat(args["x"]);
            if (args.Contains("y"))
                scale.y = ToFloat(args["y"]);
            if (args.Contains("z"))
                scale.z = ToFloat(args["z"]);
            target.transform.localScale = scale;
        }
        Complete(target, args);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        if (target == null || args == null)
            return;
        Complete(target, args);
    }

    private static void Complete(GameObject target, Hashtable args)
    {
        if (!args.Contains("oncomplete"))
            return;
        string method = args["oncomplete"] as string;
        if (string.IsNullOrEmpty(method))
            return;
        GameObject receiver = args.Contains("oncompletetarget") ? args["oncompletetarget"] as GameObject : target;
        if (receiver == null)
            return;
        receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    private static float ToFloat(object value)
    {
        return System.Convert.ToSingle(value);
    }
}
