/*
 * Pairs an address with the flag the pages pass on as isLocal.
 */
using System;

namespace Waldbrand
{
    public class UrlInfo
    {
        public string url;
        public Boolean isLocal;
    }
}
