/*
 * Plain holders: a DATA wraps Nodes, each with a dataset string, a version and JSON strings.
 */
using System.Collections.Generic;

public class DATASET
{

    public class DATA
    {
        public List<Node> node;
    }

    public class Node
    {
        public string dataset;
        public int ver;
        public List<string> json;
    }
}
