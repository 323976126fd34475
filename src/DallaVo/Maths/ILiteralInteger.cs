namespace DallaVo.Maths
{
    /// <summary>
    /// A type whose instances stand for one integer literal, such as the bit count of a fixed
    /// point type.
    /// </summary>
    public interface ILiteralInteger : ILiteralNumeric<int>
    {
    }
}
