namespace NCalc {
    /// <summary>
    /// Handler for evaluating a parameter by its name.
    /// </summary>
    public delegate void EvaluateParameterHandler(string name, ParameterArgs args);
}
