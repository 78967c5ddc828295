namespace Pelvira.Architecture.Tools
{
	/// <summary> Обозначает интерфейс менеджера параметров </summary>
	internal interface IParamManager
	{
		/// <summary> Получает логическое значение параметра </summary>
		bool GetBoolParam(int idParam);

		/// <summary> Получает целочисленное значение параметра </summary>
		int GetInt32Param(int idParam);

		/// <summary> Получает строковое значение параметра </summary>
		string GetStringParam(int idParam);
	}
}
