/*
 * An exception type with no members beyond those of Exception.
 */
using UnityEngine;
using System;

namespace CYLERIX {
    public class CorruptBoardException : Exception {}

}
