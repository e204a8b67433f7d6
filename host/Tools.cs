// What the Credits and RoomBuilder scenes would hold, built in code.
using UnityEngine;

public static partial class Scenes
{
    static void Credits()
    {
        B.Go("Credits");
    }

    static void RoomBuilder()
    {
        B.Go("RoomBuilder");
    }
}
