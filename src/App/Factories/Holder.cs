namespace App.Factories
{
    /// <summary>
    /// Created by ObjectFactory.CreateHolder.
    /// </summary>
    internal class Holder
    {
    }
}
