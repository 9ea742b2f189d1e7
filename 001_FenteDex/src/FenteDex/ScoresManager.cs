/*
 * Keeps a character's score slots in step with the server data tree. ScoresManager finds the
 * CHARACTER_INFO branch and builds one Score for each existing SCORES0 to SCORES2 branch. Each
 * Score hangs a ScoresDBObserver on its branch, and any change there runs Score.UpdateChanges.
 * That method rereads the Base and OriginMax leaves and passes the ScoresInfo to listeners
 * attached through RegisterCallback. Reset drops both the tree hookup and the listeners, so
 * RegisterCallback must be called again afterwards.
 */
using System.Collections.Generic;
using System.Text;

namespace FenteDex
{
	public class ScoresDBObserver : ZenraLix.IPropertyObserver
	{
		public	UpdateChanges 				OnUpdateChanges;
		
		public ScoresDBObserver():base()
		{
			
		}
		
		public void Reset()
		{
			// After this, tree changes no longer reach the owning Score until Build assigns the
			// callback again.
			OnUpdateChanges = null;
		}
		
		/// <summary>
		/// The node argument is ignored, so any change anywhere under the branch triggers a full
		/// refresh.
		/// </summary>
		public override void Update(int node)
		{
			if(OnUpdateChanges != null)
			{
				OnUpdateChanges();
			}
		}
		
		public delegate void UpdateChanges();
	}
	
	public class ScoresInfo
	{
		public Common.ScoresType			type;
		public int							Max;
		public int							Base;
		public int							OriginMax;
		public int							Current;
		
		public ScoresInfo():base()
		{
		}
		
		public void Reset()
		{
			// NB_SocresType marks the info as belonging to no slot.
			type								= Common.ScoresType.NB_SocresType;
			Max									= 0;
			Base								= 0;
			OriginMax							= 0;
			Current								= 0;
		}
	}
	
	public class Score
	{
		private ScoresInfo						mScoresInfo							= null;
		private ScoresDBObserver				mScoresDBObserver					= null;
		
		private int								mNodeBaseValue						= 0;
		private int								mNodeOriginMaxValue					= 0;
		
		public delegate void					ScoresChanged(ScoresInfo scInfo);
		public	ScoresChanged 					OnScoresChanged;
		
		public Score()
		{
			Init();
		}
		
		#region Public Interface

		public void								Init()
		{
			mScoresInfo 						= new ScoresInfo();
			
			mScoresDBObserver 					= new ScoresDBObserver();
			
			InitCommon();
		}
		
		public void								Reset()
		{
			mScoresInfo.Reset();
			
			OnScoresChanged						= null;
			
			mScoresDBObserver.Reset();	
			
			InitCommon();
		}
		
		private void							InitCommon()
		{
		}
		
		public ScoresInfo 						GetScoresInfo()
		{
			return mScoresInfo;
		}
		
		public void								Build(int nodeBranch, Common.ScoresType t)
		{
			// The observer is registered before its callback is set, but Update does nothing while
			// OnUpdateChanges is null.
			RSingleton<ZenraLix.DBRoot>.GetInstance().AddBranchObserver(nodeBranch, mScoresDBObserver);
			
			mScoresDBObserver.OnUpdateChanges	= new ScoresDBObserver.UpdateChanges(UpdateChanges);
			
			// Only the leaf handles are stored here, and the values are reread from them on each
			// update.
			mNodeBaseValue 						= RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(nodeBranch, ":Base");	
			mNodeOriginMaxValue 				= RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(nodeBranch, ":OriginMax");	
			
			mScoresInfo.type					= t;
			
			// This first read fills the info before any change notification arrives, and it also
			// fires OnScoresChanged for listeners already attached.
			UpdateChanges();
		}
		
		public void								UpdateChanges()
		{
			mScoresInfo.OriginMax				= RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mNodeOriginMaxValue);
			
			mScoresInfo.Base					= RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mNodeBaseValue);
			
			// Only AP maps its leaves to Current and Max, for example Base 5 and OriginMax 10 give
			// Current 5 and Max 10. Other types keep their previous Current and Max, which is 0
			// after a Reset.
			if(mScoresInfo.type					== Common.ScoresType.AP)
			{
				mScoresInfo.Current				= mScoresInfo.Base;
				mScoresInfo.Max					= mScoresInfo.OriginMax;
			}
			
			if(OnScoresChanged != null)
			{
				OnScoresChanged(mScoresInfo);
			}
		}
		#endregion
	}
	
	public class ScoresManager
	{
		private bool						mRegisterIsReady		= false;
		
		List<Score>							mScoresList				= null;
		
		public ScoresManager()
		{
			Init();
		}
		
		~ScoresManager()
		{
		}
		
		public bool							RegisterIsReady
		{
			get
			{
				return mRegisterIsReady;
			}
		}
		
		#region Public Interface

		public Score 						GetScore(Common.ScoresType type)
		{
			if(mScoresList != null && (int)type < mScoresList.Count)
				return mScoresList[(int)type];
			
			return null;
		}
		
		public ScoresInfo					GetScoresInfo(Common.ScoresType type)
		{
			if(mScoresList != null && (int)type < mScoresList.Count && mScoresList[(int)type] != null)
				return mScoresList[(int)type].GetScoresInfo();
			
			return null;
		}
		
		public void							RegisterCallback(Score.ScoresChanged OnScoreChanged)
		{
			if(mScoresList == null)
				return;
			
			for (int i=0; i<mScoresList.Count; i++)
			{
				Score score						= mScoresList[i];
				if(score == null)
					continue;
				
				score.OnScoresChanged			-= OnScoreChanged;
				score.OnScoresChanged			+= OnScoreChanged;
			}
			
			mRegisterIsReady					= true;
		}
		
		public void							ForceFlushAllScores()
		{
			if(mScoresList == null)
				return;
			
			for (int i=0; i<mScoresList.Count; i++)
			{
				Score score						= mScoresList[i];
				if(score == null)
					continue;
				
				score.UpdateChanges();
			}
		}
		
		public void							Init()
		{
			StringBuilder			str			= new StringBuilder(32);
			
			mScoresList							= new List<Score>();
			
			// If this branch is missing, the list stays empty and every later call loops over
			// nothing.
			int nodeCharacter = RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("CHARACTER_INFO");
			if (!ZenraLix.DBRoot.CheckBranchNode(nodeCharacter)) 
			{
				return;
			}			
			for(int i=0; i<3; i++)
			{
				// Clearing the length reuses one builder for the names SCORES0, SCORES1 and
				// SCORES2.
				str.Length							= 0;
				
				str.AppendFormat("{0}{1}", "SCORES", i.ToString());
				
				int nodeBranch						= RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(nodeCharacter, str.ToString());
				if(ZenraLix.DBRoot.CheckBranchNode(nodeBranch))
				{
					Score s							= new Score();
					
					// The slot number doubles as the score type, so slot i becomes ScoresType
					// value i.
					s.Build(nodeBranch, (Common.ScoresType)i);
					
					mScoresList.Add(s);
				}
				else
				{
					mScoresList.Add(null);
				}
			}
			
			InitCommon();
		}
		
		public void							Reset()
		{
			for (int i=0; i<mScoresList.Count; i++)
			{
				// Each Score loses its tree observer callback and its listeners, but Build is not
				// rerun here.
				if(mScoresList[i] != null)
					mScoresList[i].Reset();
			}
			
			InitCommon();
		}
		
		private void InitCommon()
		{
			mRegisterIsReady					= false;
		}
		
		#endregion
	}
}
