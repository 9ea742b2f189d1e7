/*
 * Builds an outgoing message whose header is fixed uint 123, then a byte with bit 1 set, then the
 * name.
 */
namespace ZenraLix
{
    public class NamedMessage :MemStream
    {
        public NamedMessage(string name) : base(true)
        {
            uint nameStreamFlag = 123;
            this.Serial(ref nameStreamFlag);

            byte encode = 0;
            encode |= 1;
            this.Serial(ref encode);
            this.Serial(ref name);
        }
    }

}
