/*
 * Declares three serializable data classes, each with no fields or methods.
 */
using System;
using UnityEngine;
using SolneZa;
using COW;

namespace COW
{
    [Serializable]
    class MatchGridData
    {
    }

    [Serializable]
    class BoxElementData
    {

    }
    [Serializable]
    class GameSavedData
    {

    }
}
