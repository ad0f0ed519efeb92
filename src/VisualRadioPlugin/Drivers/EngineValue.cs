namespace VisualRadioPlugin.Drivers
{
	/// <summary>
	/// Описывает внутреннюю конечную арифметическую сущность значения (движка)
	/// </summary>
	public class EngineValue
	{
		/// <summary>
		/// Минимальное значение движка
		/// </summary>
		public int Min { get; }

		/// <summary>
		/// Maximum value for the field Value.
		/// </summary>
		public int Max { get; }

		/// <summary>
		/// Текущее значение движка
		/// </summary>
		public int Value { get; set; }

		/// <summary>
		/// Текущее значение Increment-а (только для внутренней эмуляции) 
		/// </summary>
		public int IncrementValue { get; set; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="min">Минимальное значение движка</param>
		/// <param name="max">Максимальное значение движка</param>
		/// <param name="value">Текущее значение движка</param>
		/// <param name="increment">Текущее значение Increment-а (только для внутренней эмуляции)</param>
		public EngineValue(int min, int max, int value, int increment = 1)
		{
			Min = min;
			Max = max;
			Value = value;
			IncrementValue = increment;
		}

		/// <summary>
		/// Steps Value by IncrementValue and clamps the result to Min..Max. For example, with range
		/// 0..10, Value 9 and increment 3, Increment gives 10 and Decrement gives 6. A value
		/// already at or past the limit in the stepping direction is left alone. Setting Value
		/// directly is not clamped.
		/// </summary>
		public void ChangeValue(ValueChangeType change_type)
		{
			switch (change_type)
			{
				case ValueChangeType.Increment:
					if (Value >= Max)
						break;

					var result = Value + IncrementValue;
					Value = result < Max ? result : Max;
					break;

				case ValueChangeType.Decrement:
					if (Value <= Min)
						break;

					var decremented = Value - IncrementValue;
					Value = decremented > Min ? decremented : Min;
					break;
			}
		}

		/// <summary>
		/// Its range is 1..1, so no step ever moves Value off 1.
		/// </summary>
		public static EngineValue Default { get; } = new EngineValue(1,1,1,1);
	}
}
