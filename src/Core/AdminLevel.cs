/*
 * Groups admin instances by numeric level. GetLevel returns the level with a given number or
 * creates and appends it, so callers such as SetLevel always get a level, and each level row lists
 * its instances as children.
 */
namespace melleVan.Core
{
	public class AdminLevelList : AdminDataList
	{
		public AdminLevel GetLevel(MCAdminModul parentModule, int lvl)
		{
			foreach (AdminLevel lvlz in this)
			{
				if (lvlz.Level == lvl)
					return lvlz;
			}
			// A missing level is created on demand and added, so a number appears once as long as
			// levels are only added through GetLevel.
			AdminLevel newLvl = new AdminLevel(parentModule, lvl);
			this.Add(newLvl);
			return newLvl;
		}
	}

	public class AdminLevel : AdminDataBase
	{
		protected int m_level; 
		protected AdminInstanceList m_admins;

		public int Level 
		{
			get { return m_level; }
		}

		public string Name
		{
			get { return string.Format("Level {0:00}", m_level); }
		}

		public AdminInstanceList Admins
		{
			get { return m_admins; }
		}

		public override string ColImgSrcType
		{
			get 
			{
				return "/ngadminX;component/Images/AdminPage/LevelRole.png";
			}
		}

		public override bool HasImgType
		{
			get { return true; }
		}

		public override string ColName
		{
			// Shown as two digits, e.g. 3 gives "03", while Name gives "Level 03".
			get { return string.Format("{0:00}", m_level); }
		}

		public override bool HasChildren
		{
			get { return Admins.Count > 0; }
		}

		public override AdminDataList Children
		{
			get
			{
				return Admins;
			}
		}

		public AdminLevel(MCAdminModul parentModule, int level) : base(parentModule)
		{
			m_level = level;
			m_admins = new AdminInstanceList();
			// Level rows start expanded.
			m_isExpanded = true;
		}
	}
}
