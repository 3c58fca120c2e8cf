
/*
 * Builds the built-in types and scopes for a type checker, then answers two questions: which type
 * an arithmetic or comparison expression yields, and whether a value type may be assigned to a
 * destination type. The constructor first defines the built-in types in a global scope, along with
 * a pos record of x, y, z and an orient record of q1 to q4. It then fills two jagged tables
 * indexed by type index. The operator methods admit only certain operand types and read the result
 * from the 9 by 9 result table; otherwise they return undefined when either side is undefined, and
 * void in every other case. CanAssignTo falls back on the 8 by 8 promotion table, and the current
 * scope is state that callers set and read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dravevio.Robotics.Parsers.Rapid.Table
{
	class SymbolTable
    {
        /// <summary>
        /// Type indices: each type symbol carries one as TypeIndex, and both tables use it for rows
        /// and columns, 0 to 8 in the result table and 0 to 7 in the promotion table.
        /// </summary>
        public static int tUSER = 0;
        public static int tBOOLEAN = 1;
        public static int tString = 2;
        public static int tNum = 3;
        public static int tDnum = 4;
        public static int tPos = 5;
        public static int tOrient = 6;
        public static int tVOID = 7;
        public static int tUndefined = 8;
        public static int tSwitch = 9;
        public static int tAnyType = 10;

        /// <summary>
        /// Assigned in InitBuiltInTypeSystem rather than here, so both stay null until a
        /// SymbolTable is constructed.
        /// </summary>
        public static RecordSymbol _pos;
        public static RecordSymbol _orient;


        public static BuiltInTypeSymbol _boolean = new BuiltInTypeSymbol("bool", tBOOLEAN );
        public static BuiltInTypeSymbol _string = new BuiltInTypeSymbol("string", tString);
        public static BuiltInTypeSymbol _num = new BuiltInTypeSymbol("num", tNum);
        public static BuiltInTypeSymbol _dnum = new BuiltInTypeSymbol("dnum", tDnum);
        public static BuiltInTypeSymbol _switch = new BuiltInTypeSymbol("switch", tSwitch);
        public static BuiltInTypeSymbol _anyType = new BuiltInTypeSymbol("ANYTYPE", tAnyType);
        public static BuiltInTypeSymbol _void = new BuiltInTypeSymbol("void", tVOID);
        public static BuiltInTypeSymbol _undefined = new BuiltInTypeSymbol("undefined", tUndefined);


       /// <summary>
       /// Used here only to list the types InitBuiltInTypeSystem defines; positions do not follow
       /// the type indices, since void comes first but has index 7.
       /// </summary>
       public static IRapidType[] indexToType = { _void, _boolean, _string, _num, _dnum};
     

        /// <summary>
        /// Indexed [destination][value]; a non-null entry is the type the value is promoted to.
        /// Only [3][4] (dnum into num, giving num) and [4][3] (num into dnum, giving dnum) are set.
        /// </summary>
        private IRapidType[][] _promoteFromTo;
        /// <summary>
        /// Indexed [left][right] by type index; index 8 (undefined) on either side yields undefined
        /// and most other pairs yield void. For example num + pos reads [3][5] and gives pos.
        /// </summary>
        private IRapidType[][] _arithmeicResultType;
        internal IRapidType GetArithmeticResult(int leftSideTypeIndex, int rightSideTypeIndex)
        {
            // No bounds check: an index outside 0 to 8 throws IndexOutOfRangeException.
            return this._arithmeicResultType[leftSideTypeIndex][rightSideTypeIndex];
        }

        private IScope _currentScope;
        private GlobalScope _globalScope=new GlobalScope();

        public SymbolTable()
        {
            // The stopwatch is never reset, so the second printed figure is the total time for
            // both steps.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            InitBuiltInTypeSystem();
            Console.WriteLine("InitBuiltInTypeSystem :{0}", stopwatch.ElapsedMilliseconds);

            // Must run after InitBuiltInTypeSystem, which assigns _pos and _orient; run earlier,
            // the pos and orient entries would be null, and MUL or ADD could return null.
            CreateTypeTables();
            Console.WriteLine("CreateTypeTables :{0}", stopwatch.ElapsedMilliseconds);

        }

        private void CreateTypeTables()
        {
            _arithmeicResultType = new IRapidType[][]
            {
            new IRapidType[] { _void, _void, _void, _void, _void, _void, _void, _void, _undefined },
            new IRapidType[] { _void, _boolean, _void, _void, _void, _void, _void, _void, _undefined },
            new IRapidType[] { _void, _void, _string, _void, _void, _void, _void, _void, _undefined },
            new IRapidType[] { _void, _void, _void, _num, _num, _pos, _void, _void, _undefined },
            new IRapidType[] { _void, _void, _void, _num, _dnum, _pos, _void, _void, _undefined },
            new IRapidType[] { _void, _void, _void, _pos, _void, _pos, _void, _void, _undefined },
            new IRapidType[] { _void, _void, _void, _void, _void, _void, _orient, _void, _undefined },
            new IRapidType[] { _void, _void, _void, _void, _void, _void, _void, _void, _undefined },
            new IRapidType[] { _undefined, _undefined, _undefined, _undefined, _undefined, _undefined, _undefined, _undefined, _undefined}
            };

            _promoteFromTo = new IRapidType[][]
            {
                new IRapidType[]{ null, null, null, null, null, null, null, null},
                new IRapidType[]{ null, null, null, null, null, null, null, null},
                new IRapidType[]{ null, null, null, null, null, null, null, null},
                new IRapidType[]{ null, null, null, null, _num, null, null, null},
                new IRapidType[]{ null, null, null, _dnum, null, null, null, null},
                new IRapidType[]{ null, null, null, null, null, null, null, null},
                new IRapidType[]{ null, null, null, null, null, null, null, null},
                new IRapidType[]{ null, null, null, null, null, null, null, null},
            };


        }


        internal IScope CurrentScope
        {
            get { return _currentScope; }
        }

        internal IScope GetGlobalScope()
        {
            return _globalScope;
        }

        /// <summary>
        /// Replaces the current scope without keeping the previous one, so code leaving a scope has
        /// to restore the outer scope itself.
        /// </summary>
        internal void SetCurrentScope(IScope scope)
        {
            _currentScope = scope;
        }

        protected void InitBuiltInTypeSystem()
        {
            // Defines void, bool, string, num and dnum by name in the global scope.
            foreach (var sym in indexToType)
            {
                if (sym != null) _globalScope.Define((Symbol)sym);
            }

            // switch is defined separately; ANYTYPE and undefined are not defined in the global
            // scope by this method.
            _globalScope.Define(_switch);

            var x = new VariableSymbol("x", _num);
            var y = new VariableSymbol("y", _num);
            var z = new VariableSymbol("z", _num);

            var xyz = new List<Symbol>();
            xyz.Add(x);
            xyz.Add(y);
            xyz.Add(z);

            // pos gets three num fields and index 5, matching row and column 5 of the result
            // table.
            _pos = new RecordSymbol("pos", _globalScope, xyz, tPos);
            _globalScope.Define(_pos);

            var q1 = new VariableSymbol("q1", _num);
            var q2 = new VariableSymbol("q2", _num);
            var q3 = new VariableSymbol("q3", _num);
            var q4 = new VariableSymbol("q4", _num);

            var qList = new List<Symbol>();
            qList.Add(q1);
            qList.Add(q2);
            qList.Add(q3);
            qList.Add(q4);

            _orient = new RecordSymbol("orient", _globalScope, qList, tOrient);
            _globalScope.Define(_orient);
        }



        /// <summary>
        /// Only num and dnum are accepted on either side, so pos or orient, which MUL admits, give
        /// void here.
        /// </summary>
        internal IRapidType DIV(IRapidType expLeftType, IRapidType expRightType)
        {
            if (expLeftType == _num || expLeftType == _dnum)
            {
                if (expRightType == _num || expRightType == _dnum)
                {
                    // The table gives the result for mixed operands. num / dnum reads [3][4] and
                    // gives num, as does dnum / num at [4][3].
                    return this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex];
                }
            }

            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }

        internal IRapidType MUL(IRapidType expLeftType, IRapidType expRightType)
        {
            // Examples: pos * num reads [5][3] and gives pos, orient * orient reads [6][6] and
            // gives orient, and orient * num reads [6][3] and gives void.
            if (expLeftType == _num || expLeftType == _dnum || expLeftType == _orient || expLeftType == _pos)
            {
                if (expRightType == _num || expRightType == _dnum || expRightType == _orient || expRightType == _pos)
                {
                    return this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex];
                }
            }
            // Reached only when an operand is outside the accepted set, so an undefined side
            // yields undefined rather than void.
            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }

        internal IRapidType SUB(IRapidType expLeftType, IRapidType expRightType)
        {
            // Like DIV, accepts only num and dnum; dnum - dnum reads [4][4] and gives dnum.
            if (expLeftType == _num || expLeftType == _dnum)
            {
                if (expRightType == _num || expRightType == _dnum)
                {
                    return this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex];
                }
            }
            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }

        internal IRapidType ADD(IRapidType expLeftType, IRapidType expRightType)
        {
            // string is accepted as well: string + string reads [2][2] and gives string, while
            // string + num reads [2][3] and gives void.
            if (expLeftType == _num || expLeftType == _dnum || expLeftType == _pos || expLeftType == _string)
            {
                if (expRightType == _num || expRightType == _dnum || expRightType == _pos || expRightType == _string)
                {
                    return this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex];
                }
            }

            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }

        internal IRapidType MOD(IRapidType expLeftType, IRapidType expRightType)
        {
            // Same operand rule as SUB; num % dnum reads [3][4] and gives num.
            if (expLeftType == _num || expLeftType == _dnum)
            {
                if (expRightType == _num || expRightType == _dnum)
                {
                    return this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex];
                }
            }

            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }
        /// <summary>
        /// Checks in order: a null or ANYTYPE destination accepts anything, a null value passes,
        /// equal type indices pass (index 0 types also need matching names and, when both are
        /// arrays, equal ArrayDim), any index above 7 fails, and the promotion table decides the
        /// rest.
        /// </summary>
        public bool CanAssignTo(IRapidType valueType, IRapidType destType)
        {
            //After error free parser run the valueType == null triggerd by undefined vars - ignore can assign
            
            if (destType==null || destType.TypeIndex == tAnyType)
            {
                return true;
            }

            if (valueType == null)
            {
                return true;
            }
            if (valueType.TypeIndex == destType.TypeIndex)
            {
                
                ////Check for types with same  index, typical user types
                if (valueType.TypeIndex == 0)
                {
                    // An alias is compared by GetBaseName rather than its own Name, and the
                    // comparison ignores case.
                    var searchName= GetTypeName(valueType);
                    var destName=GetTypeName(destType);

                    if (!searchName.Equals(destName,StringComparison.OrdinalIgnoreCase))
                        return false;

                    var valueArrayType = valueType as ArrayType;
                    var destArrayType = destType as ArrayType;
                    // If only one side is an ArrayType, the name match alone decides and the
                    // method returns true.
                    if (valueArrayType != null && destArrayType != null)
	                {
                        return valueArrayType.ArrayDim==destArrayType.ArrayDim; //Check lengths
	                }
                }

                return true; //Basic type index is the same - OK
            }
            // Keeps both indices inside the 8 by 8 promotion table; undefined (8), switch (9) and
            // ANYTYPE (10) as a value fail here unless the indices matched above.
            if (destType.TypeIndex > 7 || valueType.TypeIndex > 7)
                return false;

            // Example: a dnum value into a num destination reads [3][4] = num, whose index 3
            // equals the destination's, so true; a bool value into num reads [3][1] = null, so
            // false.
            var promotedType = this._promoteFromTo[destType.TypeIndex][valueType.TypeIndex];
            if (promotedType != null && promotedType.TypeIndex == destType.TypeIndex)
                return true;

            return false;
        }

        private string GetTypeName(IRapidType rapidType)
        {
            string typeName = rapidType.Name;
            if (rapidType is AliasSymbol)
            {
                // Only AliasSymbol instances are resolved to a base name; every other type keeps
                // its Name.
                typeName = ((AliasSymbol)rapidType).GetBaseName();
            }
            return typeName;
        }

        internal IRapidType Compare(IRapidType expLeftType, IRapidType expRightType)
        {
            // The result is bool only when combining the two types gives back the left type. num
            // compared with num gives bool, but dnum compared with num reads num and falls
            // through. Both indices must be 8 or less.
            if(expLeftType != null && expRightType != null && this._arithmeicResultType[expLeftType.TypeIndex][expRightType.TypeIndex].TypeIndex == expLeftType.TypeIndex)
                return _boolean;

            // Reached with an undefined right operand, because column 8 yields undefined, whose
            // index differs from the left. An undefined left with a non-null right already
            // returned bool above, since row 8 maps back to index 8. Null operands skip the table
            // and give void unless the other side is undefined.
            if (expLeftType == _undefined || expRightType == _undefined)
                return _undefined;

            return _void;
        }

    }
}
