/// <summary>
/// Comic steps, each named by two numbers, after a None default.
/// </summary>
public enum CartoonStepTypes
{
    None,
    Comics_1_1,
    Comics_1_2,
    Comics_1_3,
    Comics_1_4,
    Comics_1_5,
    Comics_1_6,
    Comics_1_7,
    Comics_2_1,
    Comics_2_2,
}
