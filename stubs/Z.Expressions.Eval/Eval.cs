// Stand-in for Z.Expressions.Eval (paid licence, not used here): Eval.Execute<T> hands on to DynamicExpresso.
namespace Z.Expressions
{
    public static class Eval
    {
        public static T Execute<T>(string code)
        {
            return new DynamicExpresso.Interpreter().Eval<T>(code);
        }
    }
}
