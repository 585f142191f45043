/*
 * Models clusters as tree rows under a range. Each cluster is keyed "name_rangeId", adds itself to
 * its range's Clusters when built, and holds the admin instances that can reach it. Server items
 * of the form "name_rangeId_desc" are split at underscores, and SetCluster either updates a known
 * cluster or creates one. A separate constructor builds the range-wide "-ALL-" entry, whose name,
 * full name, icon and reload check differ from ordinary clusters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace melleVan.Core
{
	public class AdminClusterList : AdminDataList
	{
		/// <summary>
		/// Linear search by exact ID. It returns null when nothing matches, and the first match
		/// wins if keys repeat.
		/// </summary>
		public AdminCluster GetCluster(string id)
		{
			foreach (AdminCluster clu in this)
			{
				if (clu.ID == id)
					return clu;
			}
			return null;
		}
	}

	public class AdminCluster : AdminDataBase
	{
		protected string m_id;
		protected AdminRange m_range;
		protected string m_name;
		protected string m_desc;
		protected AdminInstanceList m_admins;
		/// <summary>
		/// True only for the range-wide entry made by the (parentModule, range) constructor. It
		/// switches the names, the icon and the reload check.
		/// </summary>
		protected bool m_isWholeRange;

		public static string WholeRangeString = "-ALL-";

		public string ID
		{
			get { return m_id; }
		}

		/// <summary>
		/// returns a "name (desc)" string or only "name" if it has no desc and for whole range clusters WholeRangeString will be returned
		/// </summary>
		public string NameDesc
		{
			get {
				if (m_isWholeRange)
					return	WholeRangeString;
				else if (m_desc == null || m_desc.Length == 0)
					return	m_name;
				else
					return string.Format("{0} ({1})", m_name, m_desc); 
			}
		}
		
		/// <summary>
		/// Returns the name of this cluster
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// Returns the name of the range followed by a / and the name of this cluster
		/// </summary>
		public string FullName
		{
			get
			{
				if (m_isWholeRange)
					return WholeRangeString;
				else
					return m_range.FullName + " / " + Name;
			}
		}

		public AdminRange Range
		{
			get { return m_range; }
		}

		public AdminInstanceList Admins
		{
			get { return m_admins; }
		}

		/// <summary>
		/// The range-wide entry reports itself as verified whatever the base state, so it never
		/// depends on SetVerifiedByReload.
		/// </summary>
		public override bool DidVerifyByReload
		{
			get
			{
				if (m_isWholeRange)
					return true;
				else 
					return base.DidVerifyByReload;
			}
		}


		public override string ColImgSrcType
		{
			get
			{
				if (m_isWholeRange)
					return "/ngadminX;component/Images/AdminPage/Range.png";
				else
					return "/ngadminX;component/Images/AdminPage/Cluster.png";
			}
		}

		public override bool HasImgType
		{
			get { return true; }
		}

		public override string ColName
		{
			get { return NameDesc; }
		}
		
		
		public override AdminDataList Children
		{
			get 
			{
				return Admins;
			}
		}


		public override bool HasChildren
		{
			get { return Admins.Count > 0; }
		}

		/// <summary>
		/// Updates or creates a cluster from a server item. Example: "web_3_front_end" splits into
		/// web, 3, front, end, giving key "web_3", range 3 from GetRange and description
		/// "front_end". A new cluster adds itself to range 3. An existing one gets its name
		/// recomputed, its description replaced and is marked verified by reload. The id needs at
		/// least two parts and a numeric second part, or the indexing or Convert.ToInt32 throws.
		/// </summary>
		public static void SetCluster(MCAdminModul parentModule, AdminRangeList ranges, string id)
		{
			string[] dataSplit = id.Split(MCAdminModul.m_splitUScore, StringSplitOptions.None);
			string txt = string.Format("{0}_{1}", dataSplit[0], dataSplit[1]);
			AdminRange range = ranges.GetRange(parentModule, Convert.ToInt32(dataSplit[1]));
			AdminCluster cluster = range.Clusters.GetCluster(txt);
			if (cluster == null)
			{
				cluster = new AdminCluster(parentModule, range, dataSplit[0]);
				// The name constructor sets an empty description, so it is overwritten here.
				cluster.m_desc = ParseDescription(dataSplit);
			}
			else
			{
				cluster.m_name = parentModule.ClusterNameAddDesc(dataSplit[0], range.ID.ToString());
				cluster.m_desc = ParseDescription(dataSplit);
				cluster.SetVerifiedByReload();
			}
		}

		/// <summary>
		/// Builds a cluster straight from a server item without looking for an existing cluster
		/// with the same key. Calling it twice with one id puts two entries into the range's
		/// Clusters.
		/// </summary>
		public AdminCluster(MCAdminModul parentModule, AdminRangeList ranges, string id) : base(parentModule)
		{
			m_isWholeRange = false;
			string[] dataSplit = id.Split(MCAdminModul.m_splitUScore, StringSplitOptions.None);
			m_id = string.Format("{0}_{1}", dataSplit[0], dataSplit[1]);
			m_range = ranges.GetRange(m_parentModule, Convert.ToInt32(dataSplit[1]));
			m_name = parentModule.ClusterNameAddDesc(dataSplit[0], m_range.ID.ToString());
			m_desc = ParseDescription(dataSplit);
			m_range.Clusters.Add(this);

			m_admins = new AdminInstanceList();
		}

		public AdminCluster(MCAdminModul parentModule, AdminRange range, string name)
			: base(parentModule)
		{
			m_isWholeRange = false;
			m_id = string.Format("{0}_{1}", name, range.ID);
			m_range = range;
			m_name = parentModule.ClusterNameAddDesc(name, range.ID.ToString());
			m_desc = "";
			m_range.Clusters.Add(this);
			m_admins = new AdminInstanceList();
		}
		
		public AdminCluster(MCAdminModul parentModule, AdminRange range)
			: base(parentModule)
		{
			m_isWholeRange = true;
			// The key is the range ID, a space and "-ALL-", e.g. "3 -ALL-". It has no underscore,
			// so it cannot equal a "name_rangeId" key.
			m_id = string.Format("{0} {1}", range.ID, WholeRangeString);
			m_range = range;
			m_name = WholeRangeString;
			m_desc = "";
			m_range.Clusters.Add(this);
			m_admins = new AdminInstanceList();
		}

		public void AddAmdinInst(AdminInstance ai)
		{
			// An instance already present is skipped, so repeated scope updates leave one entry
			// per instance.
			if (Admins.Contains(ai))
				return;
			Admins.Add(ai);
		}

		public override void RemoveThis()
		{
			base.RemoveThis();
			// Runs after base removal so that range lookups no longer find this cluster.
			Range.Clusters.Remove(this);
		}

		/// <summary>
		/// Parses a server response item and returns the description.
		/// </summary>
		/// <param name="dataSplit">The server response split at the _'s</param>
		/// <returns>The description of this cluster</returns>
		private static string ParseDescription(string[] dataSplit)
		{
			string res = "";
			// Rejoins the parts from index 2 with underscores, so underscores inside the
			// description survive; fewer than three parts give "". A separator is added only once
			// res is non-empty, so ["a","1","","x"] yields "x", not "_x".
			for (int i = 2; i < dataSplit.Length; ++i)
			{
				if (res.Length > 0)
					res += "_";
				res += dataSplit[i];
			}
			return res;
		}
	}
}
