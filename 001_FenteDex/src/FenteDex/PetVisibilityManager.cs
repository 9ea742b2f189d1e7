/*
 * Keeps one global flag for hiding pets; setting HidePet to a different value pushes it onto every
 * player entity and calls that entity's hide or show handler.
 */
namespace FenteDex
{
	internal class PetVisibilityManager : Singleton<PetVisibilityManager>
	{
		private bool mHidePet = false;

		public bool HidePet
		{
			get {
				return mHidePet;
			}
			set{
				if( mHidePet != value )
				{
					mHidePet = value;
					SetAllPetVisible();
				}
			}
		}

		public void SetAllPetVisible()
		{
			EntityCL[] EntityList = EntityManager.GetInstance().entityList;
			// Index 0 is skipped, so only entries from 1 upward are updated.
			for (int i = 1; i < EntityList.Length; i++)
			{
				if ( EntityList [i] != null && EntityList [i].IsPlayer() )
				{
					EntityCL player = EntityList [i];
					player.HidePet = mHidePet;
					if ( mHidePet == true )
					{
						player.OnHidePet();
					}
					else 
					{
						player.OnShowPet();
					}
				}
			}
		}
	}
}
