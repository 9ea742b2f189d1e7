/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;

namespace ZenraLix
{
    public class DatabaseMannager {

    
    }
}
