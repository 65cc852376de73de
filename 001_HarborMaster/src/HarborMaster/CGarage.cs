/*
 * Holds the garage entity list; Clear replaces it with a new empty list instead of emptying the
 * old one.
 */
using System.Collections.Generic;

using SimpleJSON;

namespace HarborMaster 
{
	public class CGarage 
    {
		public List<CGarageEntity> entities = new List<CGarageEntity>();

		public CGarage() 
        {
			Clear();
		}

		public void Clear() 
        {
			entities = new List<CGarageEntity>();
		}
	}
}
