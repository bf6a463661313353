using System.Collections;
using System.Diagnostics.CodeAnalysis;
using MelsaVio.ViewModel;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// Holds the main ladder and the section ladders of a project. A ladder's position in Ladders
    /// is its binary ID: Main is 0, and section i is i + 1.
    /// </summary>
    public class LadderLibrary : BaseVM<LadderLibrary>, IEnumerable<LadderProgram>
    {
        private LadderProgram main;
        private readonly List<LadderProgram> sectionLadders = [];

        protected override LadderLibrary Derived => this;

        /// <summary>
        /// Raised with the old and the new name when a ladder in the library is renamed.
        /// </summary>
        public event Action<string, string>? NameUpdated;

        public LadderLibrary()
        {
            Main = new LadderProgram() { Name = "Main" };
        }

        public LadderProgram Main
        {
            get => main;
            [MemberNotNull(nameof(main))]
            set
            {
                value.Main = true;
                main = value;
                OnLaddersChanged();
            }
        }

        public IReadOnlyList<LadderProgram> SectionLadders => sectionLadders;

        /// <summary>
        /// A new array on each read: Main at index 0, then the section ladders in order.
        /// </summary>
        public LadderProgram[] Ladders => [main, .. sectionLadders];

        public int Count => 1 + sectionLadders.Count;

        public bool Compiled { get; set; }

        /// <summary>
        /// File counts of the last successful build.
        /// </summary>
        public BinaryConfig? BinaryConfig { get; set; }

        public LadderProgram? this[string name] => Ladders.FirstOrDefault(ladder => ladder.Name == name);

        public void Add(LadderProgram ladder)
        {
            ladder.Main = false;
            sectionLadders.Add(ladder);
            OnLaddersChanged();
        }

        public bool Contains(LadderProgram ladder) => Ladders.Contains(ladder);

        /// <summary>
        /// Position in Ladders. If the name is not found, -1 is cast to byte and gives 255.
        /// </summary>
        public byte GetID(string name) => (byte)Array.FindIndex(Ladders, ladder => ladder.Name == name);

        /// <summary>
        /// Main cannot be removed; instances of a removed ladder are dropped through the Ladders
        /// binding of the instance library.
        /// </summary>
        public void RemoveLadder(LadderProgram ladder)
        {
            if (sectionLadders.Remove(ladder))
            {
                OnLaddersChanged();
            }
        }

        /// <summary>
        /// Adds a copy of the ladder as a new section ladder, named after it with the first free
        /// suffix: a copy of "Pump" is "Pump-1", or "Pump-2" if that is taken.
        /// </summary>
        public void DuplicateLadder(Project project, LadderProgram ladder)
        {
            var copy = ladder.Copy(project);
            var id = 1;
            while (this[$"{ladder.Name}-{id}"] != null)
            {
                id++;
            }
            copy.Name = $"{ladder.Name}-{id}";
            Add(copy);
        }

        public void Update(Project project)
        {
            foreach (var ladder in Ladders)
            {
                ladder.UpdateAddresses(project);
            }
        }

        /// <summary>
        /// Watches the name of every ladder now in the library, then tells listeners that the
        /// ladder list changed.
        /// </summary>
        private void OnLaddersChanged()
        {
            Bindings.Clear();
            foreach (var ladder in Ladders)
            {
                var name = ladder.Name;
                Bindings.Add(ladder, nameof(LadderProgram.Name), renamed =>
                {
                    var oldName = name;
                    name = renamed.Name;
                    if (oldName != name)
                    {
                        NameUpdated?.Invoke(oldName, name);
                    }
                });
            }
            Raise(nameof(Ladders));
        }

        public IEnumerator<LadderProgram> GetEnumerator() => ((IEnumerable<LadderProgram>)Ladders).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
