/*
 * Attribute taking an author name string; its constructor discards it.
 */
using System;
using UnityEngine;

namespace Algorithms
{
    class AuthorAttribute : System.Attribute
    {
        public AuthorAttribute(string authorName) { }
    }
}
