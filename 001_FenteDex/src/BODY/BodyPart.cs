/*
 * Empty class in the BODY namespace with only a parameterless constructor.
 */
namespace BODY
{
	public class BodyPart
	{
		public BodyPart()
		{
			
		}
	}
}
