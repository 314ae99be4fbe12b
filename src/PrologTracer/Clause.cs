/*
 * Holds a clause as a head Term and a list of body Terms, both replaceable through properties;
 * Clone builds a deep copy by cloning every Term.
 */
using System.Collections.Generic;

namespace ElriBex.PrologTracer
{
    public class Clause
    {
        private Term head;
        private List<Term> body;

        public Term Head
        {
            get{ return this.head; }
            set{ this.head = value; }
        }
        
        public List<Term> Body
        {
            get { return this.body; }
            set { this.body = value; }
        }

        public Clause(Term head, List<Term> body)
        {
            this.head = head;
            this.body = body;
        }

        /// <summary>
        /// The copy gets its own new body list, so adding or removing terms on it leaves this
        /// clause unchanged; a null head or body throws.
        /// </summary>
        public virtual Clause Clone()
        {
            List<Term> bodyClone = new List<Term>();
            Term headClone = (Term)this.head.Clone();
            foreach(Term t in body)
            {
                bodyClone.Add((Term)t.Clone());
            }
            return new Clause(headClone, bodyClone);
        }
    }

}
