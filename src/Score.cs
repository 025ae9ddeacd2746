namespace ConqueringOneself {
	public class Score {
		/// <summary>
		/// The default uid of -2 marks a score that was never filled in.
		/// </summary>
		public int uid = -2; //negative 2 becuase -1 will be an error, if one did happen
		public string name = "ERROR";
		public int level = 0;
		
		public Score() {
		}
		
		public Score(int uid, string name, int level) {
			this.uid = uid;
			this.name = name;
			this.level = level;
		}
	}
}
