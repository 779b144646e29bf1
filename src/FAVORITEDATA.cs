/*
 * Holders for a list of items, each with three string fields: Name, Date and Background.
 */
using System.Collections.Generic;

public class FAVORITEDATA
{

    public class DATA
    {
        public List<ITEM> item;
    }

    public class ITEM
    {
        public string Name;
        public string Date;
        public string Background;

    }
}
