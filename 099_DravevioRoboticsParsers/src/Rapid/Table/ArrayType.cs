/*
 * An array type that takes its element type's name, keeps that element type as its RapidType, and
 * records the number of dimensions.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class ArrayType : Symbol, IRapidType
    {
        public ArrayType(IRapidType type, int arrayDim) :base(type.Name, type)
        {
            ArrayDim = arrayDim;
        }

        public int ArrayDim { get; private set; }

        public int TypeIndex
        {
            get
            {
                return 0;
            }
        }

        public override string ToString()
        {
            // For num with ArrayDim 3 this prints "num{,,}"; ArrayDim must be at least 1, because
            // new string rejects a negative count.
            return $"{Name}{{{(new string(',',ArrayDim-1))}}}";
        }
    }
}
