/*
 * Pairs a title with a string-keyed dictionary; because it is a struct, the default value leaves
 * both fields null.
 */
using System.Collections.Generic;

namespace Library.SelveTor.Shared.PennyBlack
{
    public struct EventData
    {
        public string Title;
        public Dictionary<string, string> Data;
    }
}
