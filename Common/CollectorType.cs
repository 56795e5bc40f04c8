/*
 * Lists the serializable collector kinds, of which PCM is the only member.
 */
using System;

namespace DateCollection.Common
{
     [Serializable]
    public enum CollectorType
    {
       PCM ,
    }
}
