namespace zenvanor.ARC.Core

{
	/// <summary>
	///     Обёртка для проигрывания анимаций, связанных с атО. Позволяет выстраивать очередь анимаций одновременно с так-же
	///     выстроеннной очередью звуков
	///     Хорошо использовать, когда в анимацию вплетают голосовые реплики и их сменяющие.
	/// </summary>
	public class AnimQueue : EventQueue
	{
		/// <summary>
		/// Every queued item plays through this controller.
		/// </summary>
		protected AAnimationController AnimationComponent;

		/// <summary>
		///     Конструктор.
		/// </summary>
		/// <param name="anim">Компонента проигрывания анимации, передаётся в неизменённом состоянии.</param>
		public AnimQueue(AAnimationController anim)
		{
			AnimationComponent = anim;
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     Анимация проигрывается в цикле.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		/// <param name="speed">скорость воспроизведения анимации. >0 - прямо, <0 - обратно. 1 - стандартная скорость. 2 - вдвое быстрее.</param>
		public void Queue_Loop(string name, float speed = 1f)
		{
			Queue_Item(new qiAnim(name, AnimationComponent, true, speed));
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     Анимация проигрывается в цикле. Одновременно с ней воспроизводится звук audio2play через arg.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		/// <param name="arg">Объект, через который воспроизводится звук</param>
		/// <param name="audio2play">Имя звука, который нужно воспроизвести</param>
		/// <param name="speed">скорость воспроизведения анимации. >0 - прямо, <0 - обратно. 1 - стандартная скорость. 2 - вдвое быстрее.</param>
		public void Queue_Loop(string name, ATrackableScript arg, string audio2play = "", float speed = 1f)
		{
			var item = new qiAnim(name, AnimationComponent, true, speed);
			// The sound starts when the item's OnStart fires, not when it is queued, so arg must
			// still be usable then. A null audio2play is not equal to Empty, so it still adds the
			// handler.
			if (audio2play != string.Empty)
			{
				item.OnStart += () => arg.PlaySound(audio2play);
			}
			Queue_Item(item);
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     С анимацией никакие звуки не проигрываются. Анимация проигрывается 1 раз и останавливается.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		public void Queue(string name)
		{
			Queue_Item(new qiAnim(name, AnimationComponent, false, 1f));
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     Одновременно с ней воспроизводится звук audio2play через arg. Анимация проигрывается 1 раз и
		///     останавливается.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		/// <param name="arg">Объект, через который воспроизводится звук</param>
		/// <param name="audio2play">Имя звука, который нужно воспроизвести</param>
		/// <param name="speed">скорость воспроизведения анимации. >0 - прямо, <0 - обратно. 1 - стандартная скорость. 2 - вдвое быстрее.</param>
		public void Queue(string name, ATrackableScript arg, string audio2play = "", float speed = 1f)
		{
			var item = new qiAnim(name, AnimationComponent, false, speed);
			// Same rule as in Queue_Loop: only an empty audio2play skips the sound handler.
			if (audio2play != string.Empty)
			{
				item.OnStart += () => arg.PlaySound(audio2play);
			}
			Queue_Item(item);
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     С анимацией никакие звуки не проигрываются. Анимация проигрывается 1 раз с конца и останавливается в начале.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		public void Queue_Reversed(string name)
		{
			Queue_Item(new qiAnim(name, AnimationComponent, false, -1f, 1f));
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить.
		///     Одновременно с ней воспроизводится звук audio2play через arg. Анимация проигрывается 1 раз с конца
		///     и останавливается в начале.
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		/// <param name="arg">Объект, через который воспроизводится звук</param>
		/// <param name="audio2play">Имя звука, который нужно воспроизвести</param>
		public void Queue_Reversed(string name, ATrackableScript arg, string audio2play)
		{
			var item = new qiAnim(name, AnimationComponent, false, -1f, 1f);
			// Unlike the other overloads, this one adds the handler even when audio2play is empty.
			item.OnStart += () => arg.PlaySound(audio2play);
			Queue_Item(item);
		}

		/// <summary>
		///     Добавляет анимацию в конец очереди по след. правилу: анимацию с таким же именем, что и в очереди, заменить
		///     Анимация проигрывается 1 раз с нужной позиции, заданной в долях длины анимации. В остальном - без звука.
		///     msec - общее время воспроизведения анимации, startAT = [0..1]
		/// </summary>
		/// <param name="name">Имя анимации. Соответствует имени анимации в аниматинономе компоненте.</param>
		/// <param name="msec">Общее время воспроизведения анимации.</param>
		/// <param name="startAT">Время с которого начинать воспроизведение анимации [0..1]</param>
		public void Queue_Frozen(string name, int msec, float startAT)
		{
			Queue_Item(new qiAnimFrozen(name, AnimationComponent, msec, startAT));
		}
	}
}
