/*
 * Builds a dictionary from alternating key and value arguments; a trailing unpaired key is
 * dropped, and a repeated key keeps its last value.
 */
using System.Collections.Generic;

namespace Elrezo.Http {
public static class HashMap {
    
    public static Dictionary<string,string> create(params string[] p){
        var rc = new Dictionary<string,string>();
        for (int i = 0; i< p.Length - 1; i+=2) {
            rc[p[i]] = p[i+1];
        }
        return rc;
    }
}

}
